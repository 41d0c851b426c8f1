/*
 * Wraps the intrusion data controller behind the IIntrusionInfoService interface, passing each
 * call straight to the matching controller method and returning its result unchanged. Null models
 * are rejected with false before any controller call, and an empty id makes GetById return null.
 * Only GetById and GetAllNotSync catch exceptions, and they log and rethrow, so callers still see
 * every failure; the other methods let exceptions propagate without logging.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using IxdaFen.BasicStructure.DataAccess.Controller;
using IxdaFen.BasicStructure.Entities;
using IxdaFen.BasicStructure.Helpers;
using IxdaFen.BasicStructure.Interfaces;
using Serilog;

namespace IxdaFen.BasicStructure.Services
{
    public class IntrusionInfoService : IIntrusionInfoService
    {
        private readonly IntrusionsDataController _intrusionsData;

        /// <summary>
        /// A property rather than a field, so each access builds a context logger from whatever
        /// Log.Logger holds at that moment.
        /// </summary>
        private static ILogger Logger => Log.Logger.ForContext<IntrusionInfoService>();

        
        public IntrusionInfoService(IntrusionsDataController intrusionsData)
        {
            _intrusionsData = intrusionsData;
        }

        public virtual async Task<bool> Create(IntrusionInfo model)
        {
            // False here means the controller was never called, which callers cannot tell apart
            // from a failure the controller reports.
            if (model == null) return false;
            var res = await _intrusionsData.CreateAsync(model);
            return res;
        }

        public virtual async Task<bool> CreateOrUpdateByLockAsync(IntrusionInfo model)
        {
            if (model == null) return false;
            var res = await _intrusionsData.CreateOrUpdateByLockAsync(model);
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
                // Guid.Empty short-circuits to null without querying the controller.
                if (id == Guid.Empty) return null;
                var info = await _intrusionsData.GetByIdAsync(id);
                return info;
            }
            catch (Exception ex)
            {
                // Logged and then rethrown with a bare throw, so the original stack trace is kept
                // for the caller.
                Logger.Here().Error(ex, ex.Message);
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

        public virtual async Task<bool> UpdateIntrusionStatus(Guid id, Enums.IntrusionStatus status)
        {
            var res = await _intrusionsData.UpdateIntrusionStatus(id, status);
            return res;
        }

        public virtual async Task<bool> UpdateIntrusionStatusForAll(Enums.IntrusionStatus status)
        {
            var res = await _intrusionsData.UpdateIntrusionStatusForAll(status);
            return res;
        }

        /// <summary>
        /// Overload that passes a user id to the controller along with the status; how that id
        /// narrows the update is decided by the controller, not here.
        /// </summary>
        public virtual async Task<bool> UpdateIntrusionStatusForAll(Enums.IntrusionStatus status, Guid userId)
        {
            var res = await _intrusionsData.UpdateIntrusionStatusForAll(status, userId);
            return res;
        }

        public virtual async Task<bool> SetSyncStatus(Guid id, bool isSync)
        {
            var res = await _intrusionsData.SetSyncStatus(id, isSync);
            return res;
        }

        public virtual async Task<bool> SetSyncForAll()
        {
            var res = await _intrusionsData.SetSyncForAll();
            return res;
        }

        public virtual async Task<bool> Delete(Guid id)
        {
            var res = await _intrusionsData.DeleteAsync(id);
            return res;
        }
    }
}
