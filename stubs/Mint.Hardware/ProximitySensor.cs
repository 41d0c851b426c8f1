// Stand-in for the Mint.Hardware device library (the maker's, not to be had): proximity-sensor controllers,
// simulated from the device file (see SimulatedDevices.cs): a sensor sees a barrier when its hardware id is in "detected".
namespace Mint.Hardware.ProximitySensor
{
    public enum ProximitySensorType
    {
        Infrared = 1
    }

    public interface IProximitySensorCommunicator
    {
    }

    internal class ProximitySensorCommunicator : IProximitySensorCommunicator
    {
    }

    public static class Communicator
    {
        /// <returns>null for a port that no device uses</returns>
        public static IProximitySensorCommunicator? GetProximitySensorCommunicator(string port, int slaveId, ProximitySensorType type) =>
            SimulatedDevices.IsPortUsed(port) ? new ProximitySensorCommunicator() : null;
    }

    /// <summary>
    /// The simulated sensors are read on request, so starting, stopping and clearing have nothing to do
    /// </summary>
    public class ProximitySensorListener
    {
        public static ProximitySensorListener Instance { get; } = new();

        public void StartListener()
        {
        }

        public void StopListener()
        {
        }

        public void ClearEvents()
        {
        }

        public void ClearListeningControllers()
        {
        }

        public void AddControllerToListening(string port, int slaveId, int firmwareVersion, IEnumerable<object> sensors)
        {
        }

        /// <returns>whether the sensor sees a barrier; null when the controller does not answer or has no such sensor</returns>
        public bool? GetProximitySensorStatusByController(string port, byte slaveId, int hardwareId)
        {
            var device = SimulatedDevices.Answering(port, slaveId);
            if (device == null || hardwareId < 1 || hardwareId > device.Sensors)
                return null;
            return device.Detected.Contains(hardwareId);
        }
    }
}
