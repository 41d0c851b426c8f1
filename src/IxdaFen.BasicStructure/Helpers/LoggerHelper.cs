/*
 * Serilog extension methods that tag a logger with a short class name, or with the calling member,
 * file and source line.
 */
using System.Runtime.CompilerServices;
using Serilog;

namespace IxdaFen.BasicStructure.Helpers
{
    public static class LoggerHelper
    {
        /// <summary>
        /// Uses typeof(T).Name, the type name without its namespace, as SourceContext.
        /// </summary>
        public static ILogger FromContextClass<T>(this ILogger that) => that.ForContext("SourceContext", typeof(T).Name);

        /// <summary>
        /// The compiler fills the three defaulted parameters from the call site; in ValidateDb, for
        /// example, MemberName becomes "ValidateDb". Callers should pass no arguments, since passed
        /// values replace the call-site data.
        /// </summary>
        public static ILogger Here(
            this ILogger logger,
            [CallerMemberName] string memberName = "",
            [CallerFilePath] string sourceFilePath = "",
            [CallerLineNumber] int sourceLineNumber = 0)
        {
            return logger
                .ForContext("MemberName", memberName)
                .ForContext("FilePath", sourceFilePath)
                .ForContext("LineNumber", sourceLineNumber);
        }
    }
}
