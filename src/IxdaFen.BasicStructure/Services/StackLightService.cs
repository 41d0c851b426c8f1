/*
 * Stores and updates stack light configurations through StackLightDataController. Creation returns
 * false for a null model and lets exceptions propagate unlogged. The lookup and update methods log
 * any exception and rethrow it.
 */
using System;
using System.Threading.Tasks;
using IxdaFen.BasicStructure.DataAccess.Controller;
using IxdaFen.BasicStructure.Entities;
using Serilog;

namespace IxdaFen.BasicStructure.Services
{
    public class StackLightService : Interfaces.IStackLightService
    {
        private readonly StackLightDataController _stackLightDataController;

        private static ILogger Logger => Log.Logger.ForContext<StackLightService>();

        public StackLightService(StackLightDataController stackLightDataController)
        {
            _stackLightDataController = stackLightDataController;
        }
        public virtual async Task<bool> CreateStackLightConfig(StackLightModel stackLight)
        {
            // A null model is rejected with false before any data access.
            if (stackLight == null) return false;
            var res = await _stackLightDataController.CreateAsync(stackLight);
            return res;
        }

        /// <summary>
        /// The configuration is looked up by the stack it belongs to rather than by its own id.
        /// </summary>
        public virtual async Task<StackLightModel> GetStackLightConfigByStackId(Guid stackId)
        {
            try
            {
                var stackLight = await _stackLightDataController.GetByStackIdAsync(stackId);
                return stackLight;
            }
            catch(Exception ex)
            {
                Helpers.LoggerHelper.Here(Logger).Error(ex, ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Returns the data controller's flag; exceptions are logged with their message and
        /// rethrown.
        /// </summary>
        public virtual async Task<bool> UpdateStackLightConfig(StackLightModel stackLight)
        {
            try
            {
                var res = await _stackLightDataController.UpdateAsync(stackLight);
                return res;
            }
            catch(Exception ex)
            {
                Helpers.LoggerHelper.Here(Logger).Error(ex, ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Differs from UpdateStackLightConfig only in which data-controller method is called; that
        /// method does the matching on the stack id.
        /// </summary>
        public virtual async Task<bool> UpdateStackLightConfigByStackId(StackLightModel stackLight)
        {
            try
            {
                var res = await _stackLightDataController.UpdateByStackIdAsync(stackLight);
                return res;
            }
            catch(Exception ex)
            {
                Helpers.LoggerHelper.Here(Logger).Error(ex, ex.Message);
                throw;
            }
        }
    }
}
