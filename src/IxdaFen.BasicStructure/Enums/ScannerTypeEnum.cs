namespace IxdaFen.BasicStructure.Enums;

/// <summary>
/// 扫描器类型
/// </summary>
public enum ScannerTypeEnum
{
    /// <summary>
    /// 未知类型
    /// </summary>
    Unknown = 0,

    /// <summary>
    /// 新大陆扫描枪
    /// </summary>
    Newland = 1,

    /// <summary>
    /// 斑马扫描器
    /// </summary>
    Zebra = 2
}
