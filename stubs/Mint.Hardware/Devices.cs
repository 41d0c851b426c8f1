// Stand-in for the Mint.Hardware device library (the maker's, not to be had): device kinds and device info.
namespace Mint.Hardware.Devices.Entities
{
    /// <summary>
    /// Kind of a device on the bus; the library stores it as Controller.FirmwareVersion
    /// </summary>
    public enum DeviceType
    {
        LockController = 2,
        FreshBoxController = 3
    }

    public class InfoModel
    {
        public byte SlaveId { get; set; }
        public DeviceType Type { get; set; }
        public int HardwareVersion { get; set; }
        public ulong SerialNumber { get; set; }
        public int SoftwareVersion { get; set; }
    }
}

// Named only in the library's using lines: a namespace exists once it holds a type
namespace Mint.Hardware.Devices.Entities.Enums { internal static class NamespaceMarker { } }
namespace Mint.Hardware.Locks.Entities.Responses { internal static class NamespaceMarker { } }
namespace Mint.Hardware.ProximitySensor.Entities { internal static class NamespaceMarker { } }
namespace Mint.Hardware.ProximitySensor.Entities.Response { internal static class NamespaceMarker { } }
