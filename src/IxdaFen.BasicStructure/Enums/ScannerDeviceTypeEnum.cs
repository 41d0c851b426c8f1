namespace IxdaFen.BasicStructure.Enums
{
    /// <summary>
    /// Scanner device type
    /// </summary>
    public enum ScannerDeviceTypeEnum
    {
        /// <summary>
        /// Unknown
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Newland
        /// </summary>
        Newland = 1,

        /// <summary>
        /// Zebra
        /// </summary>
        Zebra = 2
    }
}
