/*
 * Runs SQLite maintenance through the shared repository: VACUUM rebuilds the database file to
 * reclaim free pages.
 */
using IxdaFen.BasicStructure.Helpers;

using Serilog;

namespace IxdaFen.BasicStructure.DataAccess.Controller
{
    public class SystemDataController
    {
        private readonly ISqLiteRepository _sqLiteRepository;
        private static ILogger logger => Log.Logger.ForContext<SystemDataController>();

        public SystemDataController(ISqLiteRepository sqLiteRepository)
        {
            _sqLiteRepository = sqLiteRepository;
        }

        public async Task<bool> VacuumAsync()
        {
            try
            {
                // The call is awaited, so failures land in the catch and are logged and rethrown;
                // the method returns true or throws, never false.
                await _sqLiteRepository.ExecuteNonQueryAsync(@"
                    VACUUM; 
                    ", null);
                return true;
            }
            catch (Exception ex)
            {
                logger
                    .Here()
                    .Error(ex, ex.Message);
                throw;
            }
        }
    }
}
