namespace IxdaFen.BasicStructure.Enums
{
    /// <summary>
    /// Device listen type
    /// </summary>
    public enum ListenerAction
    {
        /// <summary>
        /// Start
        /// </summary>
        Start = 0,

        /// <summary>
        /// Stop
        /// </summary>
        Stop = 1
    }
}
