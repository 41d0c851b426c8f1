// Stand-in for the Mint.Hardware device library (the maker's, not to be had): lock controllers on serial Modbus,
// simulated from the device file (see SimulatedDevices.cs).
using Mint.Hardware.Devices.Entities;
using Mint.Hardware.Locks.Enums;
using Mint.Hardware.Locks.FreshBox;

namespace Mint.Hardware.Locks.Enums
{
    public enum CommunicationTypeEnum
    {
        Auto = 0,
        ModbusRTU = 1
    }
}

namespace Mint.Hardware.Locks
{
    /// <summary>
    /// Talks to one lock controller at the default rate; locks are numbered 1..n by hardware id
    /// </summary>
    public class LocksCommunicator
    {
        protected readonly string Port;

        public LocksCommunicator(string port, int slaveId)
        {
            Port = port;
            SlaveId = (byte)slaveId;
        }

        public byte SlaveId { get; }

        private protected SimulatedDevice? Device => SimulatedDevices.Answering(Port, SlaveId);

        public bool ReadSlaveId() => Device != null;

        public bool OpenLock(int hardwareId)
        {
            var device = Device;
            if (device == null || hardwareId < 1 || hardwareId > device.Locks)
                return false;
            SimulatedDevices.Open(Port, SlaveId, hardwareId);
            return true;
        }

        public bool IsLockOpened(int hardwareId) => Device != null && SimulatedDevices.IsOpen(Port, SlaveId, hardwareId);

        public List<int>? GetClosedLocks()
        {
            var device = Device;
            return device == null
                ? null
                : Enumerable.Range(1, device.Locks).Where(id => !SimulatedDevices.IsOpen(Port, SlaveId, id)).ToList();
        }
    }

    public static class Communicator
    {
        public static LocksCommunicator? GetLocksCommunicator(string port, int slaveId, int firmwareVersion, int communicationProtocol) =>
            GetLocksCommunicator(port, slaveId, (DeviceType)firmwareVersion, (CommunicationTypeEnum)communicationProtocol);

        /// <returns>null for a port that no device uses; for a fresh-box controller an <see cref="IFreshBoxCommunicator"/></returns>
        public static LocksCommunicator? GetLocksCommunicator(string port, int slaveId, DeviceType type, CommunicationTypeEnum communicationType)
        {
            if (!SimulatedDevices.IsPortUsed(port))
                return null;
            return type == DeviceType.FreshBoxController ? new FreshBoxCommunicator(port, slaveId) : new LocksCommunicator(port, slaveId);
        }
    }

    /// <summary>
    /// Reports the locks' states and, while started, polls the listened controllers:
    /// raises <see cref="ReadErrorHandled"/> once when a listened controller stops answering
    /// </summary>
    public class StatusListener
    {
        private const int PollMilliseconds = 200;

        private readonly List<(string Port, byte SlaveId)> _controllers = new();
        private readonly HashSet<(string Port, byte SlaveId)> _silent = new();
        private Timer? _timer;

        public static StatusListener Instance { get; } = new();

        public event Action<string, byte, object>? ReadErrorHandled;

        public void AddControllerToListening(string port, int slaveId, int firmwareVersion, int communicationProtocol, IEnumerable<object> locks)
        {
            lock (_controllers)
                _controllers.Add((port, (byte)slaveId));
        }

        public void ClearListeningControllers()
        {
            lock (_controllers)
            {
                _controllers.Clear();
                _silent.Clear();
            }
        }

        public void StartListener()
        {
            lock (_controllers)
                _timer ??= new Timer(_ => Poll(), null, 0, PollMilliseconds);
        }

        public void StopListener()
        {
            lock (_controllers)
            {
                _timer?.Dispose();
                _timer = null;
            }
        }

        /// <returns>element i tells whether lock i+1 is open; null when the controller does not answer</returns>
        public List<bool>? GetControllerLocksStatus(string port, byte slaveId)
        {
            var device = SimulatedDevices.Answering(port, slaveId);
            return device == null
                ? null
                : Enumerable.Range(1, device.Locks).Select(id => SimulatedDevices.IsOpen(port, slaveId, id)).ToList();
        }

        private void Poll()
        {
            var newlySilent = new List<(string Port, byte SlaveId)>();
            try
            {
                var devices = SimulatedDevices.All();
                lock (_controllers)
                {
                    foreach (var controller in _controllers)
                    {
                        var answers = devices.Any(d => d.Port == controller.Port && d.SlaveId == controller.SlaveId
                                                       && d.BaudRate == SimulatedDevices.DefaultBaudRate);
                        if (answers)
                            _silent.Remove(controller);
                        else if (_silent.Add(controller))
                            newlySilent.Add(controller);
                    }
                }
            }
            catch (Exception)
            {
                // the device file is being rewritten: read it at the next poll
                return;
            }

            foreach (var (port, slaveId) in newlySilent)
                ReadErrorHandled?.Invoke(port, slaveId, $"No answer from slave {slaveId} on {port}");
        }
    }
}
