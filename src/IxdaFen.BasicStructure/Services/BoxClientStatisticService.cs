/*
 * Thin service over the box client statistic data controller that records a box's minutes and
 * reads statistics for one box or for all boxes, treating the empty Guid as an invalid box id.
 */
using IxdaFen.BasicStructure.DataAccess.Controller;
using IxdaFen.BasicStructure.Entities;

using Serilog;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using IxdaFen.BasicStructure.Interfaces;

namespace IxdaFen.BasicStructure.Services
{
    public class BoxClientStatisticService :IBoxClientStatisticService
    {
        private readonly BoxClientStatisticDataController _boxClientStatisticDataController;

        private static ILogger Logger => global::Serilog.Log.Logger.ForContext<BoxClientStatisticService>();

        public BoxClientStatisticService(BoxClientStatisticDataController boxClientStatisticDataController)
        {
            _boxClientStatisticDataController = boxClientStatisticDataController;
        }

        /// <summary>
        /// Returns false only for the empty Guid. For any other id it calls ChangeQuantity with the
        /// given minutes (0 by default) and returns true.
        /// </summary>
        public virtual Task<bool> SetBoxStatistic(Guid boxId, int totalMinutes = 0)
        
        {
            if (boxId == Guid.Empty) return Task.FromResult(false);
            _boxClientStatisticDataController.ChangeQuantity(boxId, totalMinutes);
            return Task.FromResult(true);
        }

        public virtual async Task<BoxClientStatistic> GetStatisticsByBoxId(Guid boxId)
        {
            // The empty Guid short-circuits to null without touching the data controller, so
            // callers must handle a null result.
            if (boxId == Guid.Empty) return null;
            BoxClientStatistic res = await _boxClientStatisticDataController.GetByBoxId(boxId);
            return res;
        }

        public virtual async Task<IEnumerable<BoxClientStatistic>> GetStatisticsAll()
        {
            IEnumerable<BoxClientStatistic> res = await _boxClientStatisticDataController.GetAll();
            return res;
        }
    }
}
