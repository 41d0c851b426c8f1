namespace IxdaFen.BasicStructure.Enums
{
    /// <summary>
    /// Printer model
    /// </summary>
    public enum PrinterModelEnum
    {
        /// <summary>
        /// Unknown model
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// CUSTOM TG2480H-3
        /// </summary>
        CustomTG2480H = 1,

        /// <summary>
        /// China3311
        /// </summary>
        China3311 = 2,

        /// <summary>
        /// CUSTOM TP-TCM112III
        /// </summary>
        CustomTPTCM112III = 3,

        /// <summary>
        /// Zebra ZD410
        /// </summary>
        ZebraZD410 = 4
    }
}
