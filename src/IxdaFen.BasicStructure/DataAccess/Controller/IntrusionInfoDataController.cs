/*
 * Stores, changes and reads intrusion records in the SQLite table IntrusionInfo through an
 * injected repository that runs Dapper-parameterised SQL. Each method fills a DynamicParameters
 * set, hands SQL text to the repository and returns the repository's task without awaiting it.
 * Guids are bound as strings, so Id, BoxId and LockId are compared as text. The try blocks only
 * see exceptions thrown while the call is being set up; a failure reported through the returned
 * task reaches whoever awaits it and is not logged here. The repository is the only state the
 * class holds.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Threading.Tasks;
using Dapper;
using IxdaFen.BasicStructure.Entities;
using IxdaFen.BasicStructure.Helpers;
using Serilog;

namespace IxdaFen.BasicStructure.DataAccess.Controller
{
    public class IntrusionInfoDataController
    {
        private readonly ISqLiteRepository _sqLiteRepository;
        /// <summary>
        /// Expression-bodied, so ForContext is applied to the global logger on every access and
        /// picks up whatever logger is configured at that moment.
        /// </summary>
        private static ILogger Logger => Log.Logger.ForContext<IntrusionInfoDataController>();

        public IntrusionInfoDataController(ISqLiteRepository sqLiteRepository)
        {
            _sqLiteRepository = sqLiteRepository;
        }

        public Task<bool> CreateAsync(IntrusionInfo model)
         {
            try
            {
                var parameters = new DynamicParameters();
                // Guid.ToString gives the hyphenated 36-character lower-case form, e.g.
                // "3f2504e0-4f89-11d3-9a0c-0305e82c3301"; the lookup in GetByIdAsync compares this
                // text without regard to case.
                parameters.Add("@Id", model.Id.ToString());
                parameters.Add("@BoxId", model.BoxId.ToString());
                parameters.Add("@LockId", model.LockId.ToString());
                // DateTime, Canceled and NotifiedServer are bound with their own types rather than
                // as strings, leaving the conversion to the SQLite provider.
                parameters.Add("@DateTime", model.DateTime);
                parameters.Add("@Canceled", model.Canceled);
                parameters.Add("@NotifiedServer", model.NotifiedServer);
                return _sqLiteRepository.ExecuteNonQueryBoolAsync(@"
                        INSERT INTO IntrusionInfo (
                             Id,
                             BoxId,
                             LockId,
                             DateTime,
                             Canceled,
                             NotifiedServer
                         ) VALUES (
                             @Id,
                             @BoxId,
                             @LockId,
                             @DateTime,
                             @Canceled,
                             @NotifiedServer
                        )
                    ", parameters
                    );
            }
            catch (Exception ex)
            {
                // The error is logged and then rethrown with a bare throw, which keeps the
                // original stack trace for the caller.
                Logger.Here().Error(ex, ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Overwrites every column except Id with the model's values; if no row has the model's Id,
        /// the statement changes nothing.
        /// </summary>
        public Task<bool> UpdateAsync(IntrusionInfo model)
        {
            try
            {
                var parameters = new DynamicParameters();
                parameters.Add("@Id", model.Id.ToString());
                parameters.Add("@BoxId", model.BoxId.ToString());
                parameters.Add("@LockId", model.LockId.ToString());
                parameters.Add("@DateTime", model.DateTime);
                parameters.Add("@Canceled", model.Canceled);
                parameters.Add("@NotifiedServer", model.NotifiedServer);
                return _sqLiteRepository.ExecuteNonQueryBoolAsync(@"
                        UPDATE IntrusionInfo 
                        SET BoxId = @BoxId,
                        LockId = @LockId, 
                        DateTime = @DateTime,
                        Canceled = @Canceled,
                        NotifiedServer = @NotifiedServer
                        Where Id = @Id
                    ", parameters);
            }
            catch (Exception ex)
            {
                Logger.Here().Error(ex, ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Changes only the Canceled flag of one row and leaves the other columns untouched, so a
        /// caller need not load the record first.
        /// </summary>
        public Task<bool> UpdateStatusAsync(Guid id, bool canceled)
        {
            try
            {
                var parameters = new DynamicParameters();
                parameters.Add("@Id", id.ToString());
                parameters.Add("@Canceled", canceled);
                return _sqLiteRepository.ExecuteNonQueryBoolAsync(@"
                        UPDATE IntrusionInfo 
                        SET Canceled = @Canceled
                        Where Id = @Id
                    ", parameters);
            }
            catch (Exception ex)
            {
                Logger.Here().Error(ex, ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Sets the flag that GetAllNotNotifiedServerAsync filters on; setting it to true drops the
        /// row from that method's results.
        /// </summary>
        public Task<bool> UpdateNotifiedServerAsync(Guid id, bool notifiedServer)
        {
            try
            {
                var parameters = new DynamicParameters();
                parameters.Add("@Id", id.ToString());
                parameters.Add("@NotifiedServer", notifiedServer);
                return _sqLiteRepository.ExecuteNonQueryBoolAsync(@"
                        UPDATE IntrusionInfo 
                        SET NotifiedServer = @NotifiedServer
                        Where Id = @Id
                    ", parameters);
            }
            catch (Exception ex)
            {
                Logger.Here().Error(ex, ex.Message);
                throw;
            }
        }

        /// <summary>
        /// The DELETE has no WHERE clause, so every row is removed; null is passed because the
        /// statement has no placeholders.
        /// </summary>
        public Task<bool> RemoveAll()
        {
            try
            {
                return _sqLiteRepository.ExecuteNonQueryBoolAsync(@"
                        DELETE FROM IntrusionInfo
                    ", null);
            }
            catch (Exception ex)
            {
                Logger.Here().Error(ex, ex.Message);
                throw;
            }
        }

        public Task<bool> DeleteAsync(Guid id)
        {
            try
            {
                var parameters = new DynamicParameters();
                parameters.Add("@Id", id.ToString());
                return _sqLiteRepository.ExecuteNonQueryBoolAsync(@"
                        DELETE FROM IntrusionInfo WHERE Id = @Id
                    ", parameters
                    );
            }
            catch (Exception ex)
            {
                Logger.Here().Error(ex, ex.Message);
                throw;
            }
        }

        public Task<IEnumerable<IntrusionInfo>> GetAllAsync()
        { 
            try
            {
                // SELECT * relies on Dapper matching column names to IntrusionInfo property names;
                // a column with no matching property is not mapped.
                return _sqLiteRepository.GetManyAsync<IntrusionInfo>(@"
                        SELECT * FROM IntrusionInfo
                    ", null);
            }
            catch (Exception ex)
            {
                Logger.Here().Error(ex, ex.Message);
                throw;
            }
        }

        public Task<IntrusionInfo> GetByIdAsync(Guid id)
        {
            try
            {
                var parameters = new DynamicParameters();
                parameters.Add("@Id", id.ToString());
                // COLLATE NOCASE makes the text comparison ignore case, so a row stored as
                // "3F2504E0-..." still matches the lower-case string produced from the Guid.
                return _sqLiteRepository.GetOneAsync<IntrusionInfo>(@"
                        SELECT *
                        FROM IntrusionInfo AS B
                        WHERE Id = @Id COLLATE NOCASE
                    ", parameters);
            }
            catch (Exception ex)
            {
                Logger.Here().Error(ex, ex.Message);
                throw;
            }
        }

        public Task<IEnumerable<IntrusionInfo>> GetAllNotNotifiedServerAsync()
        {
            try
            {
                var parameters = new DynamicParameters();
                // The false value is bound as a parameter and compared against NotifiedServer, so
                // this returns rows inserted with NotifiedServer false by CreateAsync, or reset to
                // false, that have not since been marked true.
                parameters.Add("@NotifiedServer", false);
                return _sqLiteRepository.GetManyAsync<IntrusionInfo>(@"
                        SELECT *
                        FROM IntrusionInfo
                        WHERE NotifiedServer = @NotifiedServer COLLATE NOCASE
                    ", parameters);
            }
            catch (Exception ex)
            {
                Logger.Here().Error(ex, ex.Message);
                throw;
            }
        }
    }
}
