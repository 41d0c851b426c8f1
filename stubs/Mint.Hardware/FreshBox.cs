// Stand-in for the Mint.Hardware device library (the maker's, not to be had): fresh-box (cooled) lock controllers.
using Mint.Hardware.Devices.Entities;

namespace Mint.Hardware.Locks.FreshBox
{
    public interface IFreshBoxCommunicator
    {
        bool SetDesiredTemperature(int hardwareId, float temperature);
    }

    public class FreshBoxCommunicator : LocksCommunicator, IFreshBoxCommunicator
    {
        public FreshBoxCommunicator(string port, int slaveId) : base(port, slaveId)
        {
        }

        /// <returns>whether the controller answers and drives that lock</returns>
        public bool SetDesiredTemperature(int hardwareId, float temperature)
        {
            var device = Device;
            return device != null && hardwareId >= 1 && hardwareId <= device.Locks;
        }
    }

    /// <summary>
    /// Plain stand-in: the simulated fresh boxes report no temperatures, so there is nothing to poll
    /// </summary>
    public class FreshBoxTemperatureListener
    {
        public static FreshBoxTemperatureListener Instance { get; } = new();

        public int DelaySeconds { get; set; }

        public void StartListener()
        {
        }

        public void StopListener()
        {
        }

        public void ClearListeningControllers()
        {
        }

        public void AddControllerToListening(string port, int slaveId, DeviceType type, IEnumerable<object> locks)
        {
        }
    }
}
