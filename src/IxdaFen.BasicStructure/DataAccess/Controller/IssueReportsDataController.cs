/*
 * Stores issue reports in the SQLite IssueReports table and hands out the unsynced ones, each
 * method running one statement through the injected repository. Create writes a report together
 * with its IsSync flag, GetAllNotSync reads the reports whose flag is 0, and SetSyncForAll or
 * SetIsSyncById then set the flag. Exceptions raised while a statement is being set up are logged
 * with this class as context and rethrown; failures inside the returned task reach the caller that
 * awaits it.
 */
using Dapper;
using IxdaFen.BasicStructure.Entities;
using IxdaFen.BasicStructure.Helpers;
using Serilog;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IxdaFen.BasicStructure.DataAccess.Controller;

public class IssueReportsDataController
{
    private readonly ISqLiteRepository _sqLiteRepository;

    private static ILogger Logger =>
        Log.Logger.ForContext(typeof(IssueReportsDataController));

    public IssueReportsDataController(ISqLiteRepository sqLiteRepository)
    {
        _sqLiteRepository = sqLiteRepository;
    }

    /// <summary>
    /// Id is stored as Guid text. Neither this insert nor the flag updates write an UpdatedAt, so
    /// CreatedAt is the only timestamp this class keeps.
    /// </summary>
    public Task<bool> Create(IssueReportModel issueReport)
    {
        try
        {
            var parameters = new DynamicParameters();
            parameters.Add("@Id", issueReport.Id.ToString());
            parameters.Add("@Type", issueReport.Type);
            parameters.Add("@LogLevel", issueReport.LogLevel);
            parameters.Add("@Description", issueReport.Description);
            parameters.Add("@IsSync", issueReport.IsSync);
            parameters.Add("@CreatedAt", issueReport.CreatedAt);

            return _sqLiteRepository.ExecuteNonQueryBoolAsync(@"
                        INSERT INTO [IssueReports] ([Id], [Type], [LogLevel], [Description], [IsSync], [CreatedAt]) 
                        VALUES (@Id, @Type, @LogLevel, @Description, @IsSync, @CreatedAt);
                    ", parameters);
        }
        catch (Exception e)
        {
            Logger.Here().Error(e, e.Message);
            throw;
        }
    }

    /// <summary>
    /// Lists the columns explicitly and filters on the literal 0, so it matches reports whose flag
    /// was stored as 0.
    /// </summary>
    public Task<IEnumerable<IssueReportModel>> GetAllNotSync()
    {
        try
        {
            return _sqLiteRepository.GetManyAsync<IssueReportModel>(@"
                        SELECT
                            [Id],
                            [Type],
                            [LogLevel],
                            [Description],
                            [IsSync],
                            [CreatedAt]
                        FROM [IssueReports]
                        WHERE [IsSync] = 0
                    ", null);
        }
        catch (Exception e)
        {
            Logger.Here().Error(e, e.Message);
            throw;
        }
    }

    /// <summary>
    /// The WHERE clause limits the update to rows still at 0, so already-synced rows are not
    /// rewritten. Reports inserted after an earlier GetAllNotSync read are flagged too.
    /// </summary>
    public Task<bool> SetSyncForAll()
    {
        try
        {
            return _sqLiteRepository.ExecuteNonQueryBoolAsync(@"
                        UPDATE [IssueReports] SET
                        [IsSync] = 1
                        WHERE [IsSync] = 0
                    ", null);
        }
        catch (Exception e)
        {
            Logger.Here().Error(e, e.Message);
            throw;
        }
    }

    /// <summary>
    /// Sets the flag for one report in either direction. The Id is matched as exact text in the
    /// form that Create stores.
    /// </summary>
    public Task<bool> SetIsSyncById(Guid recordId, bool isSync)
    {
        try
        {
            var parameters = new DynamicParameters();
            parameters.Add("@Id", recordId.ToString());
            parameters.Add("@IsSync", isSync);

            return _sqLiteRepository.ExecuteNonQueryBoolAsync(@"
                        UPDATE [IssueReports] SET
                        [IsSync] = @IsSync
                        WHERE [Id] = @Id
                    ", parameters);
        }
        catch (Exception e)
        {
            Logger.Here().Error(e, e.Message);
            throw;
        }
    }
}
