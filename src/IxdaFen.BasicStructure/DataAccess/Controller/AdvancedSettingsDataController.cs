/*
 * Reads and writes rows of the AdvancedSettings SQLite table through an injected
 * ISqLiteRepository, passing values as Dapper DynamicParameters rather than writing them into the
 * SQL text. Each method builds its parameters, runs one statement and returns the repository's
 * result unchanged. Rows are found either by Id, stored as the text form of a Guid, or by the Type
 * enum. Methods share no state beyond the repository and the logger, and need no call order. Every
 * method logs any exception and rethrows it, so callers still see the failure.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Dapper;
using IxdaFen.BasicStructure.Entities;
using IxdaFen.BasicStructure.Enums;
using IxdaFen.BasicStructure.Helpers;
using ILogger = Serilog.ILogger;

namespace IxdaFen.BasicStructure.DataAccess.Controller
{
    public class AdvancedSettingsDataController
    {
        /// <summary>
        /// Expression-bodied, so ForContext runs on every access and wraps whatever
        /// Serilog.Log.Logger is current at that moment, including a logger configured after this
        /// class was first used.
        /// </summary>
        private static ILogger Logger => Serilog.Log.Logger.ForContext<AdvancedSettingsDataController>();

        private readonly ISqLiteRepository _sqLiteRepository;

        public AdvancedSettingsDataController(ISqLiteRepository sqLiteRepository)
        {
            // Stored as given with no null check; a null repository surfaces as an exception
            // inside the first method called, where it is logged and rethrown.
            _sqLiteRepository = sqLiteRepository;
        }


        /// <summary>
        /// Create entity into AdvancedSettings
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        public async Task<bool> CreateAsync(AdvancedSettings model)
        {
            try
            {
                // A null model throws NullReferenceException at the first property read below,
                // which the catch logs and rethrows.
                var parameters = new DynamicParameters();
                // The Guid goes in as its ToString() text, lowercase hex in 8-4-4-4-12 groups with
                // hyphens, so every Id lookup below must convert the same way to line up with what
                // is stored.
                parameters.Add("@Id", model.Id.ToString());
                parameters.Add("@Name", model.Name);
                // Dapper sends an enum as its underlying integer, so the value written is the
                // enum's number, not its name.
                parameters.Add("@Type", model.Type);
                parameters.Add("@Enabled", model.Enabled);
                parameters.Add("@Options", model.Options);

                // Writes all five columns in one statement; the Id is taken from the model as is,
                // and nothing here generates one.
                var result = await _sqLiteRepository.ExecuteNonQueryBoolAsync(@"
                        INSERT INTO AdvancedSettings (
                             Id,
                             Name,
                             Type,
                             Enabled,
                             Options
                         ) VALUES (
                             @Id,
                             @Name,
                             @Type,
                             @Enabled,
                             @Options
                             )
                    ", parameters);

                // The repository's bool is passed back unchanged, so its meaning for a statement
                // that touches no rows is whatever ExecuteNonQueryBoolAsync decides.
                return result;
            }
            catch (Exception e)
            {
                // Logs the exception with its message, then the bare throw rethrows the same
                // exception object with its original stack trace, so logging never swallows the
                // failure; every method below ends the same way.
                Logger.Here().Error(e, e.Message);
                throw;
            }
        }

        /// <summary>
        /// Gets entity of AdvancedSettings by id
        /// </summary>
        /// <param name="id">advanced setting's id</param>
        /// <returns>entity</returns>
        /// <exception cref="Exception"></exception>
        public async Task<AdvancedSettings> GetByIdAsync(Guid id)
        {
            try
            {
                var parameters = new DynamicParameters();
                parameters.Add("@Id", id.ToString());

                // COLLATE NOCASE makes the match ignore letter case, so an Id stored in uppercase
                // still matches the lowercase text produced by ToString().
                var entity = await _sqLiteRepository.GetOneAsync<AdvancedSettings>(@"
                        SELECT *
                        FROM AdvancedSettings AS B
                        WHERE Id = @Id COLLATE NOCASE
                    ", parameters);
                return entity;
            }
            catch (Exception e)
            {
                Logger.Here().Error(e, e.Message);
                throw;
            }
        }

        /// <summary>
        /// Gets entity of AdvancedSettings by type
        /// </summary>
        /// <param name="type">advanced setting's type</param>
        /// <returns>entity</returns>
        /// <exception cref="Exception"></exception>
        public async Task<AdvancedSettings> GetByTypeAsync(TypeAdvancedSetting type)
        {
            try
            {
                var parameters = new DynamicParameters();
                parameters.Add("@Type", type);

                // Because @Type arrives as a number, COLLATE NOCASE cannot change which rows
                // match. Nothing limits the query to one row, so if several rows share a type,
                // which one comes back rests with GetOneAsync.
                var entity = await _sqLiteRepository.GetOneAsync<AdvancedSettings>(@"
                        SELECT *
                        FROM AdvancedSettings AS B
                        WHERE Type = @Type COLLATE NOCASE
                    ", parameters);
                return entity;
            }
            catch (Exception e)
            {
                Logger.Here().Error(e, e.Message);
                throw;
            }
        }

        /// <summary>
        /// Gets entity of AdvancedSettings by type and get only Options
        /// </summary>
        /// <param name="type">advanced setting's type</param>
        /// <returns>options entity</returns>
        /// <exception cref="Exception"></exception>
        public async Task<string> GetOptionsByTypeAsync(TypeAdvancedSetting type)
        {
            try
            {
                var parameters = new DynamicParameters();
                parameters.Add("@Type", type);

                // Selects only the Options column and maps that single value to string, so no
                // other column of the row is read.
                var entity = await _sqLiteRepository.GetOneAsync<string>(@"
                        SELECT Options
                        FROM AdvancedSettings AS B
                        WHERE Type = @Type COLLATE NOCASE
                    ", parameters);
                return entity;
            }
            catch (Exception e)
            {
                Logger.Here().Error(e, e.Message);
                throw;
            }
        }

        /// <summary>
        /// Gets all entity of AdvancedSettings
        /// </summary>
        /// <returns>enumerable of entity</returns>
        /// <exception cref="Exception"></exception>
        public async Task<IEnumerable<AdvancedSettings>> GetAllAsync()
        {
            try
            {
                // No WHERE clause, so every row in the table is returned; null is passed as the
                // parameters because the SQL has no placeholders.
                var entity = await _sqLiteRepository.GetManyAsync<AdvancedSettings>(@"
                        SELECT * FROM AdvancedSettings
                    ", null);

                return entity;
            }
            catch (Exception e)
            {
                Logger.Here().Error(e, e.Message);
                throw;
            }
        }

        /// <summary>
        /// Update entity status and options
        /// </summary>
        /// <param name="model">entity</param>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        public async Task<bool> UpdateAsync(AdvancedSettings model)
        {
            try
            {
                var parameters = new DynamicParameters();
                parameters.Add("@Id", model.Id.ToString());
                parameters.Add("@Name", model.Name);
                parameters.Add("@Type", model.Type);
                parameters.Add("@Enabled", model.Enabled);
                parameters.Add("@Options", model.Options);

                // Overwrites Name, Type, Enabled and Options together from the model, so any
                // property the caller left unset is written as its default; Id only locates the
                // row and is never changed. Unlike GetByIdAsync, no COLLATE NOCASE is applied, so
                // Id matching follows the column's own collation.
                var result = await _sqLiteRepository.ExecuteNonQueryBoolAsync(@"
                        UPDATE AdvancedSettings 
                        SET Name = @Name,
                        Type = @Type, 
                        Enabled = @Enabled,
                        Options = @Options
                        Where Id = @Id
                    ", parameters);

                return result;
            }
            catch (Exception e)
            {
                Logger.Here().Error(e, e.Message);
                throw;
            }
        }

        /// <summary>
        /// Updates status into entity of AdvancedSettings
        /// </summary>
        /// <param name="id">entity's id</param>
        /// <param name="enabled">entity's status</param>
        /// <returns>true for succeed alternative false</returns>
        /// <exception cref="Exception"></exception>
        public async Task<bool> UpdateEnabledStatusAsync(Guid id, bool enabled)
        {
            try
            {
                var parameters = new DynamicParameters();
                parameters.Add("@Id", id.ToString());
                parameters.Add("@Enabled", enabled);

                // Changes only Enabled on rows with this Id; Name, Type and Options keep their
                // stored values.
                var result = await _sqLiteRepository.ExecuteNonQueryBoolAsync(@"
                        UPDATE AdvancedSettings 
                        SET Enabled = @Enabled
                        Where Id = @Id
                    ", parameters);

                return result;
            }
            catch (Exception e)
            {
                Logger.Here().Error(e, e.Message);
                throw;
            }
        }

        /// <summary>
        /// Updates status into entity of AdvancedSettings
        /// </summary>
        /// <param name="type">entity's type</param>
        /// <param name="enabled">entity's status</param>
        /// <returns>true for succeed alternative false</returns>
        /// <exception cref="Exception"></exception>
        public async Task<bool> UpdateEnabledStatusAsync(TypeAdvancedSetting type, bool enabled)
        {
            try
            {
                var parameters = new DynamicParameters();
                parameters.Add("@Type", type);
                parameters.Add("@Enabled", enabled);

                // Matches by Type rather than Id, so every row with that type gets the new status,
                // not just one.
                var result = await _sqLiteRepository.ExecuteNonQueryBoolAsync(@"
                        UPDATE AdvancedSettings 
                        SET Enabled = @Enabled
                        Where Type = @Type
                    ", parameters);

                return result;
            }
            catch (Exception e)
            {
                Logger.Here().Error(e, e.Message);
                throw;
            }
        }

        /// <summary>
        /// Updates options into entity of AdvancedSettings
        /// </summary>
        /// <param name="type">entity's type</param>
        /// <param name="options">entity's options</param>
        /// <returns>true for succeed alternative false</returns>
        /// <exception cref="Exception"></exception>
        public async Task<bool> UpdateOptionsAsync(TypeAdvancedSetting type, string options)
        {
            try
            {
                var parameters = new DynamicParameters();
                parameters.Add("@Type", type);
                parameters.Add("@Options", options);

                // Replaces Options on every row of the given type, leaving Enabled, Name and Id as
                // stored; a null options string is bound as SQL NULL.
                var result = await _sqLiteRepository.ExecuteNonQueryBoolAsync(@"
                        UPDATE AdvancedSettings 
                        SET Options = @Options
                        Where Type = @Type
                    ", parameters);

                return result;
            }
            catch (Exception e)
            {
                Logger.Here().Error(e, e.Message);
                throw;
            }
        }

        /// <summary>
        /// Updates options and status into entity of AdvancedSettings
        /// </summary>
        /// <param name="type">entity's type</param>
        /// <param name="enabled"></param>
        /// <param name="options"></param>
        /// <returns>true for succeed alternative false</returns>
        /// <exception cref="Exception"></exception>
        public async Task<bool> UpdateOptionsAndEnabledStatusAsync(TypeAdvancedSetting type, bool enabled,
            string options)
        {
            try
            {
                var parameters = new DynamicParameters();
                parameters.Add("@Type", type);
                parameters.Add("@Enabled", enabled);
                parameters.Add("@Options", options);

                // Sets Options and Enabled in a single UPDATE, so both change together for each
                // matching row, unlike calling UpdateOptionsAsync and then
                // UpdateEnabledStatusAsync, where the first could succeed and the second fail.
                var result = await _sqLiteRepository.ExecuteNonQueryBoolAsync(@"
                        UPDATE AdvancedSettings 
                        SET Options = @Options,
                        Enabled = @Enabled
                        Where Type = @Type
                    ", parameters);

                return result;
            }
            catch (Exception e)
            {
                Logger.Here().Error(e, e.Message);
                throw;
            }
        }

        /// <summary>
        /// Deletes entity of AdvancedSettings
        /// </summary>
        /// <param name="id">advancedSettings's id</param>
        /// <returns>true for succeed alternative false</returns>
        /// <exception cref="Exception"></exception>
        public async Task<bool> DeleteAsync(Guid id)
        {
            try
            {
                var parameters = new DynamicParameters();
                parameters.Add("@Id", id.ToString());

                // The Id is converted with ToString() exactly as in CreateAsync, so the text forms
                // match.
                var result = await _sqLiteRepository.ExecuteNonQueryBoolAsync(@"
                        DELETE FROM AdvancedSettings WHERE Id = @Id
                    ", parameters);

                return result;
            }
            catch (Exception e)
            {
                Logger.Here().Error(e, e.Message);
                throw;
            }
        }

        /// <summary>
        /// Removes all entity of AdvancedSettings
        /// </summary>
        /// <returns>true for succeed alternative false</returns>
        /// <exception cref="Exception"></exception>
        public async Task<bool> RemoveAll()
        {
            try
            {
                // DELETE without WHERE empties the whole table; the method takes no argument and
                // cannot be limited to one type or Id.
                var result = await _sqLiteRepository.ExecuteNonQueryBoolAsync(@"
                        DELETE FROM AdvancedSettings
                    ", null);

                return result;
            }
            catch (Exception e)
            {
                Logger.Here().Error(e, e.Message);
                throw;
            }
        }
    }
}
