namespace IxdaFen.BasicStructure.Enums
{
    /// <summary>
    /// Type of touch device
    /// </summary>
    public enum TouchDeviceTypeEnum
    {
        /// <summary>
        /// Unknown
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Screen eGalax
        /// </summary>
        eGalax = 1,

        /// <summary>
        /// Screen ILITEK
        /// </summary>
        ILITEK = 2,

        /// <summary>
        /// Screen PM1415
        /// </summary>
        PM1415 = 3
    }
}
