/*
 * Checks that the database can be opened by getting a connection from SqLiteRepository and
 * disposing it at once.
 */
using System;
using System.Threading.Tasks;
using IxdaFen.BasicStructure.DataAccess.Controller;
using Serilog;

namespace IxdaFen.BasicStructure.Helpers
{
    public class DbStructureManagement 
    {
        /// <summary>
        /// This property is expression-bodied, so each access builds a fresh context logger from
        /// the current global Log.Logger.
        /// </summary>
        private static ILogger Logger => Log.Logger.ForContext<DbStructureManagement>();

        /// <summary>
        /// Runs synchronously and returns an already-completed task. It either yields true or logs
        /// and rethrows the exception, so it never returns false.
        /// </summary>
        public static Task<bool> ValidateDb()
        {
            try
            {
                using var conn = SqLiteRepository.GetConnection(true);
                return Task.FromResult(true);
            }
            catch (Exception ex)
            {
                Logger.Here().Error(ex, ex.Message);
                throw;
            }
        }
    }
}
