/*
 * Records issue reports through the issue-report data controller and notifies an optional callback
 * after each successful insert. Both Create overloads end in the model-based one, which fills in a
 * missing id before storing. Every method here catches exceptions, logs them and returns a failure
 * value (false for the boolean calls, null for GetAllNotSync), so callers must check results
 * rather than catch exceptions.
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
    public class IssueReportsService : IIssueReportsService
    {
        private readonly IssueReportsDataController _issueReportsDataController;
        /// <summary>
        /// Invoked only after the controller reports success, with the stored model including its
        /// assigned id; the setter is public, so any holder of the service can replace it.
        /// </summary>
        public virtual Action<IssueReportModel> OnIssueReportCreated { get; set; }

        private static ILogger Logger => Log.Logger.ForContext<IssueReportsService>();

        
        public IssueReportsService(IssueReportsDataController issueReportsDataController)
        {
            _issueReportsDataController = issueReportsDataController;
        }

        public virtual async Task<bool> Create(IssueReportModel issueReport)
        {
            try
            {
                if (issueReport == null) return false;
                // An empty id is replaced: a model built with the default Id gets a fresh Guid,
                // while a caller-supplied id is kept as is.
                issueReport.Id = issueReport.Id == Guid.Empty ? Guid.NewGuid() : issueReport.Id;
                var result = await _issueReportsDataController.Create(issueReport);
                // A handler that throws falls into the catch below, so Create returns false even
                // though the record was already stored.
                if (result)
                    OnIssueReportCreated?.Invoke(issueReport);
                else
                    Logger.Here().Error("Issue report isn't created. Description: " + issueReport.Description);
                return result;
            }
            catch (Exception e)
            {
                Logger.Here().Error(e, e.Message);
                return false;
            }
        }

        public virtual async Task<bool> Create(Enums.IssueReportTypeEnum type, Enums.IssueLogLevelEnum logLevel, string description, bool isSync = false)
        {
            try
            {
                // The timestamp is taken in UTC here, and the nested Create keeps this new id
                // because it is non-empty.
                var issueReport = new IssueReportModel()
                    { Id = Guid.NewGuid(), Type = type, LogLevel = logLevel, Description = description, IsSync = isSync, CreatedAt = DateTime.UtcNow};
                return await Create(issueReport);
            }
            catch (Exception e)
            {
                Logger.Here().Error(e, e.Message);
                return false;
            }
        }
        
        public virtual async Task<IEnumerable<IssueReportModel>> GetAllNotSync()
        {
            try
            {
                return await _issueReportsDataController.GetAllNotSync();
            }
            catch (Exception e)
            {
                Logger.Here().Error(e, e.Message);
                // Null, not an empty sequence, signals failure, so callers should null-check
                // before enumerating.
                return null;
            }
        }
        
        public virtual async Task<bool> SetSyncForAll()
        {
            try
            {
                return await _issueReportsDataController.SetSyncForAll();
            }
            catch (Exception e)
            {
                Logger.Here().Error(e, e.Message);
                return false;
            }
        }
        
        public virtual async Task<bool> SetIsSyncById(Guid recordId, bool isSync)
        {
            try
            {
                return await _issueReportsDataController.SetIsSyncById(recordId, isSync);
            }
            catch (Exception e)
            {
                Logger.Here().Error(e, e.Message);
                return false;
            }
        }
    }
}
