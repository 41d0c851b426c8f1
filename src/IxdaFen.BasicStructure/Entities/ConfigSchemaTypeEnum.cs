namespace IxdaFen.BasicStructure.Entities
{
    /// <summary>
    /// Unknown is 0, the default value; Bellaza is 1 and Lorvetix1 is 2 by position, so inserting a
    /// member shifts them.
    /// </summary>
    public enum ConfigSchemaTypeEnum
    {
        /// <summary>
        /// Неизвестная схема конфига
        /// </summary>
        Unknown = 0,
        
        /// <summary>
        /// Старая схема конфига для Bellaza
        /// </summary>
        Bellaza,
        
        /// <summary>
        /// Старая схема конфига для Lorvetix
        /// </summary>
        Lorvetix1,
    }
}
