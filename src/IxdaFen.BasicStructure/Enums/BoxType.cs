namespace IxdaFen.BasicStructure.Enums;

/// <summary>
/// Type of box
/// </summary>
public enum BoxType
{
    /// <summary>
    /// Default
    /// </summary>
    Default = 0,

    /// <summary>
    /// Fridge
    /// </summary>
    Fridge = 1,

    /// <summary>
    /// With lighting
    /// </summary>
    WithLighting = 2,

    /// <summary>
    /// FridgeWithLighting
    /// </summary>
    FridgeWithLighting = 3,

    /// <summary>
    /// Freezer
    /// </summary>
    Freezer = 4
}
