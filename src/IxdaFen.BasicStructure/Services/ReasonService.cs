/*
 * Thin wrapper over ReasonDataController that logs every data-layer exception with its message.
 * The two write methods swallow the exception and return false. The read and delete methods log
 * the exception and then rethrow it, so their callers must handle failures themselves.
 */
using System;
using System.Threading.Tasks;
using Serilog;
using LoggerHelper = IxdaFen.BasicStructure.Helpers.LoggerHelper;
using System.Collections.Generic;
using IxdaFen.BasicStructure.DataAccess.Controller;
using IxdaFen.BasicStructure.Entities;
using IxdaFen.BasicStructure.Enums;
using IxdaFen.BasicStructure.Interfaces;

namespace IxdaFen.BasicStructure.Services
{
    public class ReasonService : IReasonService
    {
        /// <summary>
        /// Built on each access from the current global logger, tagged with this class as context.
        /// </summary>
        private static ILogger Logger => Log.Logger.ForContext<ReasonService>();

        private readonly ReasonDataController _reasonDataController;

        public ReasonService(ReasonDataController reasonDataController)
        {
            _reasonDataController = reasonDataController;
        }

        /// <summary>
        /// False means either that the data controller reported failure or that an exception was
        /// caught and logged; the two cases are not distinguished.
        /// </summary>
        public virtual async Task<bool> CreateReason(Reason reason)
        {
            try
            {
                var res = await _reasonDataController.CreateAsync(reason);
                return res;
            }
            catch (Exception e)
            {
                LoggerHelper.Here(Logger).Error(e, e.Message);
                return false;
            }
        }

        /// <summary>
        /// Same false-on-error contract as CreateReason; the data controller decides whether a
        /// record is inserted or updated.
        /// </summary>
        public virtual async Task<bool> InsertOrUpdate(Reason reason)
        {
            try
            {
                var res = await _reasonDataController.InsertOrUpdateAsync(reason);
                return res;
            }
            catch (Exception e)
            {
                LoggerHelper.Here(Logger).Error(e, e.Message);
                return false;
            }
        }

        public virtual async Task<IEnumerable<Reason>> GetAll()
        {
            try
            {
                var reasons = await _reasonDataController.GetAllAsync();
                return reasons;
            }
            catch (Exception e)
            {
                LoggerHelper.Here(Logger).Error(e, e.Message);
                // throw; rethrows the original exception with its stack trace intact after it has
                // been logged here, so the catch only adds logging.
                throw;
            }
        }
        
        public virtual async Task<IEnumerable<Reason>> GetAllByType(ReasonType reasonType)
        {
            try
            {
                var reasons = await _reasonDataController.GetAllByTypeAsync(reasonType);
                return reasons;
            }
            catch (Exception e)
            {
                LoggerHelper.Here(Logger).Error(e, e.Message);
                throw;
            }
        }
        
        /// <summary>
        /// The result is returned as the data controller produced it, with no null check, so a
        /// missing id surfaces however that controller reports it.
        /// </summary>
        public virtual async Task<Reason> GetById(Guid reasonId)
        {
            try
            {
                var reason = await _reasonDataController.GetByIdAsync(reasonId);
                return reason;
            }
            catch (Exception e)
            {
                LoggerHelper.Here(Logger).Error(e, e.Message);
                throw;
            }
        }

        public virtual async Task<bool> DeleteReason(Guid reasonId)
        {
            try
            {
                var isDeleted = await _reasonDataController.DeleteById(reasonId);
                return isDeleted;
            }
            catch (Exception e)
            {
                LoggerHelper.Here(Logger).Error(e, e.Message);
                throw;
            }
        }

        /// <summary>
        /// Like DeleteReason, returns the data controller's flag and rethrows failures after
        /// logging them.
        /// </summary>
        public virtual async Task<bool> DeleteAllReasons()
        {
            try
            {
                var isDeleted = await _reasonDataController.DeleteAll();
                return isDeleted;
            }
            catch (Exception e)
            {
                LoggerHelper.Here(Logger).Error(e, e.Message);
                throw;
            }
        }

    }
}
