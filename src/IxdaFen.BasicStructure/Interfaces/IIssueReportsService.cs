/*
 * Contract for issue reports: created from a full model, or from type, level and text that are
 * unsynchronized by default. An optional callback fires on creation, and sync flags are set per
 * record or for all.
 */
using IxdaFen.BasicStructure.Entities;
using IxdaFen.BasicStructure.Enums;
namespace IxdaFen.BasicStructure.Interfaces
{
    public interface IIssueReportsService
    {
        Action<IssueReportModel>? OnIssueReportCreated { get; set; }

        Task<bool> Create(IssueReportModel issueReport);

        Task<bool> Create(IssueReportTypeEnum type, IssueLogLevelEnum logLevel, string description, bool isSync = false);

        Task<IEnumerable<IssueReportModel>?> GetAllNotSync();

        Task<bool> SetSyncForAll();

        Task<bool> SetIsSyncById(Guid recordId, bool isSync);
    }
}
