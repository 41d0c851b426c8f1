/*
 * Implements IIntrusionService by forwarding each call to the IntrusionsDataController passed to
 * the constructor and returning its result unchanged. That controller is the only state, and it is
 * set once. Create returns false for a null model and GetById returns null for an empty Guid, in
 * both cases without calling the data layer. Only GetById and GetAllNotSync catch exceptions, and
 * they log and rethrow them. The other methods let data-layer exceptions pass through without
 * logging.
 */
using IxdaFen.BasicStructure.DataAccess.Controller;
using IxdaFen.BasicStructure.Entities;
using IxdaFen.BasicStructure.Enums;
using IxdaFen.BasicStructure.Helpers;
using IxdaFen.BasicStructure.Interfaces;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IxdaFen.BasicStructure.Services
{
    public class IntrusionService : IIntrusionService
    {
        private readonly IntrusionsDataController _intrusionsData;
        /// <summary>
        /// Expression-bodied, so each access builds a fresh logger tagged with this class as its
        /// source context.
        /// </summary>
        private static Serilog.ILogger Logger => Serilog.Log.Logger.ForContext<IntrusionService>();

        public IntrusionService(IntrusionsDataController intrusionsData)
        {
            _intrusionsData = intrusionsData;

        }

        /// <summary>
        /// Every public method is virtual, so a subclass can replace any single operation and keep
        /// the others.
        /// </summary>
        public virtual async Task<bool> Create(IntrusionInfo model)
        {
            if (model == null) return false;
            bool res = await _intrusionsData.CreateAsync(model);
            return res;
        }

        public virtual async Task<IEnumerable<IntrusionInfo>> GetAll()
        {
            var res = await _intrusionsData.GetAllAsync();
            return res;
        }

        public virtual async Task<IntrusionInfo> GetById(Guid id)
        {
            try
            {
                if (id == Guid.Empty) return null;
                var info = await _intrusionsData.GetByIdAsync(id);
                return info;
            }
            catch (Exception ex)
            {
                Logger.Here().Error(ex, ex.Message);
                // A bare throw keeps the original stack trace, so callers see the same failure
                // after it has been logged.
                throw;
            }
        }
        public virtual async Task<IEnumerable<IntrusionInfo>> GetAllNotSync()
        {
            try
            {

                var info = await _intrusionsData.GetAllNotSync();
                return info;
            }
            catch (Exception ex)
            {
                Logger.Here().Error(ex, ex.Message);
                throw;
            }
        }

        public virtual async Task<bool> UpdateIntrusionStatus(Guid id, IntrusionStatus status)
        {
            var res = await _intrusionsData.UpdateIntrusionStatus(id, status);
            return res;

        }

        public virtual async Task<bool> MarkAsSync(Guid id, bool isSync)
        {
            bool res = await _intrusionsData.SetSyncStatus(id, isSync);
            return res;
        }

        public virtual async Task<bool> Delete(Guid id)
        {

            bool res = await _intrusionsData.DeleteAsync(id);
            return res;
        }

    }
}
