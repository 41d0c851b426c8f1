namespace IxdaFen.BasicStructure.Enums;

/// <summary>
/// ScannerMod enum
/// </summary>
public enum ScannerModEnum
{
    /// <summary>
    /// Unknown mode
    /// </summary>
    Unknown = 0,

    /// <summary>
    /// Serial mode
    /// </summary>
    Serial = 1,

    /// <summary>
    /// Keyboard mode
    /// </summary>
    Keyboard = 2
}
