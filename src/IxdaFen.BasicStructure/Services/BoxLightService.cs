/*
 * Service over the box light data controller for creating, reading and updating a box's light
 * configuration. Reads go by box id, optionally together with the controller slave id, and updates
 * go either by record or by box id. Apart from creation, each method logs any exception from the
 * data controller and rethrows it, so callers still see the failure.
 */
using System;
using IxdaFen.BasicStructure.DataAccess.Controller;
using IxdaFen.BasicStructure.Entities;

using IxdaFen.BasicStructure.Helpers;
using Serilog;
using System.Threading.Tasks;
using IxdaFen.BasicStructure.Interfaces;

namespace IxdaFen.BasicStructure.Services
{
    public class BoxLightService : IBoxLightService
    {
        private readonly BoxLightDataController _boxLightDataController;

        private static ILogger Logger => global::Serilog.Log.Logger.ForContext<BoxLightService>();

        public BoxLightService(ILockService lockService,
           BoxLightDataController boxLightDataController)
        {
            _boxLightDataController = boxLightDataController;
        }


        /// <summary>
        /// A null configuration returns false without a data call. Controller exceptions in this
        /// method are neither caught nor logged.
        /// </summary>
        public virtual async Task<bool> CreateBoxLightConfig(BoxLightModel boxLight)
        {
            if (boxLight == null) return false;

            bool res = await _boxLightDataController.CreateAsync(boxLight);
            return res;
        }

        public virtual async Task<BoxLightModel> GetBoxLightConfigByBoxId(Guid boxId)
        {
            try
            {
                var boxLight = await _boxLightDataController.GetByBoxIdAsync(boxId);
                return boxLight;
            }
            catch (Exception ex)
            {

                Logger.Here().Error(ex, ex.Message);
                // A bare throw rethrows after logging and keeps the original stack trace.
                throw;
            }

        }

        /// <summary>
        /// Returns the light configuration together with the controller slave id as one combined
        /// model from a single controller call.
        /// </summary>
        public virtual async Task<BoxLightModelWithControllerSlaveId> GetBoxLightConfigWithControllerSlaveByBoxId(Guid boxId)
        {
            try
            {
                var boxLight = await _boxLightDataController.GetWithControllerSlaveByBoxIdAsync(boxId);
                return boxLight;
            }
            catch (Exception ex)
            {

                Logger.Here().Error(ex, ex.Message);
                throw;
            }

        }


        /// <summary>
        /// Returns the controller's success flag. The by-box-id variant below differs only in
        /// calling UpdateByBoxIdAsync instead of UpdateAsync.
        /// </summary>
        public virtual async Task<bool> UpdateBoxLightConfig(BoxLightModel boxLight)
        {
            try
            {
                bool res = await _boxLightDataController.UpdateAsync(boxLight);
                return res;
            }
            catch (Exception ex)
            {

                Logger.Here().Error(ex, ex.Message);
                throw;
            }
        }


        public virtual async Task<bool> UpdateBoxLightConfigByBoxId(BoxLightModel boxLight)
        {
            try
            {
                bool res = await _boxLightDataController.UpdateByBoxIdAsync(boxLight);
                return res;
            }
            catch (Exception ex)
            {

                Logger.Here().Error(ex, ex.Message);
                throw;
            }
        }
    }
}
