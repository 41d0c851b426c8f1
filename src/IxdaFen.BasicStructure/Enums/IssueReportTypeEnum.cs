namespace IxdaFen.BasicStructure.Enums;

/// <summary>
///  IssueReport type
/// </summary>
public enum IssueReportTypeEnum
{
    /// <summary>
    /// For display even if everything is all right
    /// </summary>
    None = 0,
    /// <summary>
    /// Client activity
    /// </summary>
    Client = 1,
    /// <summary>
    /// System activity
    /// </summary>
    System = 2,
    /// <summary>
    /// Intrusions
    /// </summary>
    Intrusion = 3,
    /// <summary>
    /// Camera problems
    /// </summary>
    Hardware = 4,
    /// <summary>
    /// CPU errors
    /// </summary>
    CPU = 5,
    /// <summary>
    /// Errors related to locks
    /// </summary>
    Lock = 6,
    /// <summary>
    /// Memory problems
    /// </summary>
    Memory = 7,
    /// <summary>
    /// Box problems
    /// </summary>
    Box = 8,
    /// <summary>
    /// Controller problems
    /// </summary>
    Controller = 9,
    /// <summary>
    /// Scanner problems
    /// </summary>
    Scanners = 10,
    /// <summary>
    /// Problems with sensors
    /// </summary>
    Sensors = 11,
    /// <summary>
    /// Use RAM
    /// </summary>
    RAM = 12,
    /// <summary>
    /// Readings scanners
    /// </summary>
    ScannedCode = 13,
    /// <summary>
    /// Display. Backlight
    /// </summary>
    Display = 14,
    /// <summary>
    /// Different messages from different sources
    /// </summary>
    MessageProvider = 15,
    /// <summary>
    /// Related to the card reader
    /// </summary>
    PinPad = 16
}
