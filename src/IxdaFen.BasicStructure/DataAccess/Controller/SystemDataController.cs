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

        public Task<bool> VacuumAsync()
        {
            try
            {
                return _sqLiteRepository.ExecuteNonQueryBoolAsync(@"
                    VACUUM; 
                    ", null);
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
