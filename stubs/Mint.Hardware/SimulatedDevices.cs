// Stand-in for the Mint.Hardware device library (the maker's, not to be had): the simulated devices.
// The devices on the serial ports are listed in the JSON file whose path is in MINT_HARDWARE_DEVICES,
// read on every call; the open/closed state of each lock lives in memory (every lock starts closed).
using System.Text.Json;
using Mint.Hardware.Devices.Entities;

namespace Mint.Hardware
{
    internal class SimulatedDevice
    {
        public string Port { get; set; } = "";
        public int SlaveId { get; set; }
        public int Type { get; set; }
        public int BaudRate { get; set; } = SimulatedDevices.DefaultBaudRate;
        public int HardwareVersion { get; set; }
        public int SoftwareVersion { get; set; }
        public ulong SerialNumber { get; set; }
        public int Locks { get; set; }
        public int Sensors { get; set; }
        public List<int> Detected { get; set; } = new();

        public InfoModel ToInfoModel() => new()
        {
            SlaveId = (byte)SlaveId,
            Type = (DeviceType)Type,
            HardwareVersion = HardwareVersion,
            SerialNumber = SerialNumber,
            SoftwareVersion = SoftwareVersion
        };
    }

    internal static class SimulatedDevices
    {
        public const int DefaultBaudRate = 115200;

        private static readonly JsonSerializerOptions Options = new()
        {
            PropertyNameCaseInsensitive = true,
            ReadCommentHandling = JsonCommentHandling.Skip
        };

        private static readonly HashSet<(string Port, int SlaveId, int HardwareId)> OpenLocks = new();

        public static List<SimulatedDevice> All()
        {
            var path = Environment.GetEnvironmentVariable("MINT_HARDWARE_DEVICES");
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
                return new List<SimulatedDevice>();
            return JsonSerializer.Deserialize<List<SimulatedDevice>>(File.ReadAllText(path), Options) ?? new List<SimulatedDevice>();
        }

        public static bool IsPortUsed(string port) => All().Any(d => d.Port == port);

        /// <summary>The device that answers at this port, slave id and rate, or null.</summary>
        public static SimulatedDevice? Answering(string port, int slaveId, int baudRate = DefaultBaudRate) =>
            All().FirstOrDefault(d => d.Port == port && d.SlaveId == slaveId && d.BaudRate == baudRate);

        public static bool IsOpen(string port, int slaveId, int hardwareId)
        {
            lock (OpenLocks)
                return OpenLocks.Contains((port, slaveId, hardwareId));
        }

        public static void Open(string port, int slaveId, int hardwareId)
        {
            lock (OpenLocks)
                OpenLocks.Add((port, slaveId, hardwareId));
        }
    }
}
