/*
 * Stores, changes and reads intrusion records in the SQLite Intrusions table, turning each call
 * into one parameterised SQL statement that runs through the injected repository. Guid values are
 * written as text from Guid.ToString, so any filter on Id, BoxId or LockId depends on the stored
 * text having that same form. The sync methods work as a pair: GetAllNotSync reads rows whose
 * IsSync flag is false, and SetSyncStatus or SetSyncForAll then mark them as synced. Each method
 * returns the repository's task without awaiting it, and logs and rethrows any exception raised
 * while the statement is being set up.
 */
using Dapper;
using IxdaFen.BasicStructure.Entities;
using IxdaFen.BasicStructure.Enums;
using IxdaFen.BasicStructure.Helpers;
using Serilog;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IxdaFen.BasicStructure.DataAccess.Controller;

public class IntrusionsDataController
{
    /// <summary>
    /// The class's only dependency; every statement goes through it, and no other state is kept
    /// between calls.
    /// </summary>
    private readonly ISqLiteRepository _sqLiteRepository;

    /// <summary>
    /// Expression-bodied, so each access builds a logger from whatever Log.Logger is current at
    /// that moment, tagged with this class as its source context.
    /// </summary>
    private static ILogger Logger =>
        Log.Logger.ForContext(typeof(IntrusionsDataController));

    public IntrusionsDataController(ISqLiteRepository sqLiteRepository)
    {
        _sqLiteRepository = sqLiteRepository;
    }

    /// <summary>
    /// Inserts one row with all nine columns taken from model. Unlike CreateOrUpdateByLockAsync it
    /// has no conflict clause, so a unique constraint on the table would make a repeated key fail
    /// the statement.
    /// </summary>
    public Task<bool> CreateAsync(IntrusionInfo model)
    {
        // The repository task is returned rather than awaited, so this catch only sees synchronous
        // failures, such as a null model making model.Id throw while parameters are built. Errors
        // raised inside the running query reach whoever awaits the task.
        try
        {
            var parameters = new DynamicParameters();
            // Guids are bound as their hyphenated text form rather than as binary values.
            parameters.Add("@Id", model.Id.ToString());
            parameters.Add("@BoxId", model.BoxId.ToString());
            parameters.Add("@LockId", model.LockId.ToString());
            parameters.Add("@DateTime", model.DateTime);
            // Dapper sends an enum parameter as its underlying integer, so the column receives a
            // number, not the member name.
            parameters.Add("@Status", model.Status);
            parameters.Add("@CheckedByUser", model.CheckedByUser.ToString());
            parameters.Add("@IsSync", model.IsSync);
            parameters.Add("@CreatedAt", model.CreatedAt);
            parameters.Add("@UpdatedAt", model.UpdatedAt);

            return _sqLiteRepository.ExecuteNonQueryBoolAsync(@"
                        INSERT INTO Intrusions (
                             Id,
                             BoxId,
                             LockId,
                             DateTime,
                             Status,
                             CheckedByUser,
                             IsSync,
                             CreatedAt,
                             UpdatedAt
                         ) VALUES (
                             @Id,
                             @BoxId,
                             @LockId,
                             @DateTime,
                             @Status,
                             @CheckedByUser,
                             @IsSync,
                             @CreatedAt,
                             @UpdatedAt
                        )
                    ", parameters);
        }
        catch (Exception e)
        {
            Logger.Here().Error(e, e.Message);
            throw;
        }
    }

    /// <summary>
    /// Upserts on LockId, and SQLite only accepts ON CONFLICT(LockId) if LockId has a unique index
    /// or constraint. When a row with the same LockId exists, its BoxId, DateTime, Status,
    /// CheckedByUser, IsSync and UpdatedAt are overwritten. Its Id and CreatedAt keep their
    /// first-inserted values, so model.Id and model.CreatedAt are discarded in that case.
    /// </summary>
    public Task<bool> CreateOrUpdateByLockAsync(IntrusionInfo model)
    {
        try
        {
            var parameters = new DynamicParameters();
            parameters.Add("@Id", model.Id.ToString());
            parameters.Add("@BoxId", model.BoxId.ToString());
            parameters.Add("@LockId", model.LockId.ToString());
            parameters.Add("@DateTime", model.DateTime);
            parameters.Add("@Status", model.Status);
            parameters.Add("@CheckedByUser", model.CheckedByUser.ToString());
            parameters.Add("@IsSync", model.IsSync);
            parameters.Add("@CreatedAt", model.CreatedAt);
            parameters.Add("@UpdatedAt", model.UpdatedAt);

            return _sqLiteRepository.ExecuteNonQueryBoolAsync(@"
                        INSERT INTO Intrusions (
                             Id,
                             BoxId,
                             LockId,
                             DateTime,
                             Status,
                             CheckedByUser,
                             IsSync,
                             CreatedAt,
                             UpdatedAt
                         ) VALUES (
                             @Id,
                             @BoxId,
                             @LockId,
                             @DateTime,
                             @Status,
                             @CheckedByUser,
                             @IsSync,
                             @CreatedAt,
                             @UpdatedAt
                        )
                        ON CONFLICT(LockId) DO UPDATE 
                        SET
                            BoxId = @BoxId,
                            DateTime = @DateTime,
                            Status = @Status,
                            CheckedByUser = @CheckedByUser,
                            IsSync = @IsSync,
                            UpdatedAt = @UpdatedAt
                        WHERE LockId = @LockId
                    ", parameters);
        }
        catch (Exception e)
        {
            Logger.Here().Error(e, e.Message);
            throw;
        }
    }

    /// <summary>
    /// Sets the status of every row with this BoxId, which may be none, one or several intrusions.
    /// </summary>
    public Task<bool> UpdateIntrusionStatus(Guid boxId, IntrusionStatus status)
    {
        try
        {
            var parameters = new DynamicParameters();
            parameters.Add("@BoxId", boxId.ToString());
            parameters.Add("@Status", status);
            // UpdatedAt is stamped here with the current UTC time instead of being taken from the
            // caller.
            parameters.Add("@UpdatedAt", DateTime.UtcNow);

            return _sqLiteRepository.ExecuteNonQueryBoolAsync(@"
                        UPDATE Intrusions 
                            SET Status = @Status,
                            UpdatedAt = @UpdatedAt
                        WHERE BoxId = @BoxId
                    ", parameters);
        }
        catch (Exception e)
        {
            Logger.Here().Error(e, e.Message);
            throw;
        }
    }

    /// <summary>
    /// With no WHERE clause, every intrusion row gets the new status and the same UpdatedAt value.
    /// </summary>
    public Task<bool> UpdateIntrusionStatusForAll(IntrusionStatus status)
    {
        try
        {
            var parameters = new DynamicParameters();
            parameters.Add("@Status", status);
            parameters.Add("@UpdatedAt", DateTime.UtcNow);

            return _sqLiteRepository.ExecuteNonQueryBoolAsync(@"
                        UPDATE Intrusions 
                        SET Status = @Status,
                        UpdatedAt = @UpdatedAt
                    ", parameters);
        }
        catch (Exception e)
        {
            Logger.Here().Error(e, e.Message);
            throw;
        }
    }

    /// <summary>
    /// Does the same table-wide update and also records userId as CheckedByUser on every row, in
    /// the text form that CreateAsync writes.
    /// </summary>
    public Task<bool> UpdateIntrusionStatusForAll(IntrusionStatus status, Guid userId)
    {
        try
        {
            var parameters = new DynamicParameters();
            parameters.Add("@Status", status);
            parameters.Add("@UserId", userId.ToString());
            parameters.Add("@UpdatedAt", DateTime.UtcNow);

            return _sqLiteRepository.ExecuteNonQueryBoolAsync(@"
                        UPDATE Intrusions 
                        SET Status = @Status,
                        CheckedByUser = @UserId,
                        UpdatedAt = @UpdatedAt
                    ", parameters);
        }
        catch (Exception e)
        {
            Logger.Here().Error(e, e.Message);
            throw;
        }
    }

    /// <summary>
    /// Matches Id as plain text without COLLATE NOCASE, so it finds rows whose Id was written in
    /// the exact form Guid.ToString produces, as the create methods write it.
    /// </summary>
    public Task<bool> SetSyncStatus(Guid id, bool isSync)
    {
        try
        {
            var parameters = new DynamicParameters();
            parameters.Add("@Id", id.ToString());
            parameters.Add("@IsSync", isSync);
            parameters.Add("@UpdatedAt", DateTime.UtcNow);

            return _sqLiteRepository.ExecuteNonQueryBoolAsync(@"
                        UPDATE Intrusions 
                            SET IsSync = @IsSync,
                            UpdatedAt = @UpdatedAt
                        WHERE Id = @Id
                    ", parameters);
        }
        catch (Exception e)
        {
            Logger.Here().Error(e, e.Message);
            throw;
        }
    }

    /// <summary>
    /// Marks every row as synced whatever its current flag, so UpdatedAt is also refreshed on rows
    /// that were already synced. Rows inserted after an earlier GetAllNotSync read are flagged as
    /// well.
    /// </summary>
    public Task<bool> SetSyncForAll()
    {
        try
        {
            var parameters = new DynamicParameters();
            parameters.Add("@IsSync", true);
            parameters.Add("@UpdatedAt", DateTime.UtcNow);

            return _sqLiteRepository.ExecuteNonQueryBoolAsync(@"
                        UPDATE Intrusions 
                            SET IsSync = @IsSync,
                            UpdatedAt = @UpdatedAt
                    ", parameters);
        }
        catch (Exception e)
        {
            Logger.Here().Error(e, e.Message);
            throw;
        }
    }

    /// <summary>
    /// Reads the rows still waiting to be synced; it is the read side of SetSyncStatus and
    /// SetSyncForAll.
    /// </summary>
    public Task<IEnumerable<IntrusionInfo>> GetAllNotSync()
    {
        try
        {
            var parameters = new DynamicParameters();
            parameters.Add("@IsSync", false);

            return _sqLiteRepository.GetManyAsync<IntrusionInfo>(@"
                        SELECT 
                            *
                        FROM Intrusions
                        WHERE IsSync = @IsSync COLLATE NOCASE
                    ", parameters);
        }
        catch (Exception e)
        {
            Logger.Here().Error(e, e.Message);
            throw;
        }
    }

    /// <summary>
    /// Deletes every intrusion row. Null is passed because the statement takes no parameters.
    /// </summary>
    public Task<bool> RemoveAll()
    {
        try
        {
            return _sqLiteRepository.ExecuteNonQueryBoolAsync(@"
                        DELETE FROM Intrusions
                    ", null);
        }
        catch (Exception e)
        {
            Logger.Here().Error(e, e.Message);
            throw;
        }
    }

    /// <summary>
    /// Removes the row with this Id, which is compared as exact text in the same way as
    /// SetSyncStatus.
    /// </summary>
    public Task<bool> DeleteAsync(Guid id)
    {
        try
        {
            var parameters = new DynamicParameters();
            parameters.Add("@Id", id.ToString());

            return _sqLiteRepository.ExecuteNonQueryBoolAsync(@"
                        DELETE FROM Intrusions WHERE Id = @Id
                    ", parameters);
        }
        catch (Exception e)
        {
            Logger.Here().Error(e, e.Message);
            throw;
        }
    }

    /// <summary>
    /// Returns every row with all of its columns, whatever its sync or status value.
    /// </summary>
    public Task<IEnumerable<IntrusionInfo>> GetAllAsync()
    {
        try
        {
            return _sqLiteRepository.GetManyAsync<IntrusionInfo>(@"
                        SELECT * FROM Intrusions
                    ", null);
        }
        catch (Exception e)
        {
            Logger.Here().Error(e, e.Message);
            throw;
        }
    }

    /// <summary>
    /// COLLATE NOCASE makes the Id comparison case-insensitive, so a row whose Id text differs from
    /// Guid.ToString output only in letter case still matches.
    /// </summary>
    public Task<IntrusionInfo> GetByIdAsync(Guid id)
    {
        try
        {
            var parameters = new DynamicParameters();
            parameters.Add("@Id", id.ToString());

            return _sqLiteRepository.GetOneAsync<IntrusionInfo>(@"
                        SELECT *
                        FROM Intrusions AS B
                        WHERE Id = @Id COLLATE NOCASE
                    ", parameters);
        }
        catch (Exception e)
        {
            Logger.Here().Error(e, e.Message);
            throw;
        }
    }
}
