using System.ComponentModel.DataAnnotations;

namespace IxdaFen.BasicStructure.Enums;

/// <summary>
/// Statuse of box
/// </summary>
public enum BoxStatus
{
    /// <summary>
    /// Free
    /// </summary>
    [Display(Name = "Free")]
    Free = 0,

    /// <summary>
    /// Busy
    /// </summary>
    [Display(Name = "Busy")]
    Busy = 1,

    /// <summary>
    /// Reserved
    /// </summary>
    [Display(Name = "Reserved")]
    Reserved = 2,
}
