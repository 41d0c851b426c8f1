namespace IxdaFen.BasicStructure.Enums;

/// <summary>
///  Status for device connection
/// </summary>
public enum DeviceConnectionStatusEnum
{
    /// <summary>
    /// Unknown
    /// </summary>
    Unknown = -1,

    /// <summary>
    /// Disconnected
    /// </summary>
    Disconnected = 0,

    /// <summary>
    /// Connected
    /// </summary>
    Connected = 1
}
