using System.ComponentModel.DataAnnotations;

namespace IxdaFen.BasicStructure.Enums
{
    /// <summary>
    /// IssueReport log level
    /// </summary>
    public enum IssueLogLevelEnum
    {
        /// <summary>
        /// Nothing..
        /// </summary>
        None = 0,
        /// <summary>
        /// The text of the critical level in IssueReport is for red
        /// </summary>
        Critical = 1,
        /// <summary>
        /// Debug, not a very important level
        /// </summary>
        Debug = 2,
        /// <summary>
        /// The error level in IssueReport is very important, the white text on a red background
        /// </summary>
        Error = 3,
        /// <summary>
        /// Information is not important, gray color
        /// </summary>
        Information = 4,
        /// <summary>
        /// Trace is not very important, gray color
        /// </summary>
        Trace = 5,
        /// <summary>
        /// The Warning of the level IssueReport is still important, but it is not as critical as a mistake, the next color of the background red
        /// </summary>
        Warning = 6
    }
}
