/*
 * Saves a full light layout by writing each stack light and then each of its box lights through
 * two data controllers, in that order. The first write reported as failed, or the first exception,
 * ends the whole run with false, and records already written are not undone here.
 */
using IxdaFen.BasicStructure.DataAccess.Controller;

using IxdaFen.BasicStructure.Entities;
using System.Collections.Generic;
using System.Threading.Tasks;
using IxdaFen.BasicStructure.Helpers;
using Serilog;
using IxdaFen.BasicStructure.Interfaces;

namespace IxdaFen.BasicStructure.Services
{
    public class AddressLedStripService : IAddressLedStripService
    {
        private readonly BoxLightDataController _boxLightDataController;
        private readonly StackLightDataController _stackLightDataController;

        private static ILogger Logger => global::Serilog.Log.Logger.ForContext<AddressLedStripService>();
        public AddressLedStripService(BoxLightDataController boxLightDataController, StackLightDataController stackLightDataController)
        {
            _boxLightDataController = boxLightDataController;
            _stackLightDataController = stackLightDataController;
        }


        /// <summary>
        /// Returns true when every record was written, including when the sequence or a stack's box
        /// list is empty. A stack's box lights are written only after that stack light itself was
        /// saved.
        /// </summary>
        public virtual async Task<bool> SaveFullLightConfiguration(IEnumerable<SimpleStackLight> simpleStackLights)
        {
            try
            {

                foreach (SimpleStackLight simpleStackLight in simpleStackLights)
                {
                    bool isSavedStackLight = await _stackLightDataController.InsertOrUpdateAsync(simpleStackLight.StackLight);
                    if (!isSavedStackLight) return false;

                    foreach (SimpleBoxLightExt simpleBoxLight in simpleStackLight.Boxes)
                    {
                        bool isSavedBoxLight = await _boxLightDataController.InsertOrUpdateAsync(simpleBoxLight.BoxLight);
                        if (!isSavedBoxLight) return false;
                    }
                }


                return true;

            }
            catch (System.Exception ex)
            {

                // Exceptions are logged with their message and turned into false instead of
                // reaching the caller.
                Logger.Here().Error(ex, ex.Message);
                return false;
            }
        }
    }
}
