namespace IxdaFen.BasicStructure.Enums;

/// <summary>
/// Camera rotation side
/// </summary>
public enum RotationSideEnum
{
    /// <summary>
    /// Unknown
    /// </summary>
    Unknown = 0,

    /// <summary>
    /// normal
    /// </summary>
    Normal = 1,

    /// <summary>
    /// Left
    /// </summary>
    Left = 2,

    /// <summary>
    /// Inverted
    /// </summary>
    Inverted = 3,

    /// <summary>
    /// Right
    /// </summary>
    Right = 4
}
