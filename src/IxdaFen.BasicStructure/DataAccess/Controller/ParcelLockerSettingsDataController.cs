/*
 * Maps ParcelLockerSettings rows to and from a SQLite table through Dapper parameters and the
 * injected repository, with one SQL statement per method. Guids are passed as text from ToString,
 * and the Id and Key lookups add COLLATE NOCASE so their matching ignores letter case. Every
 * method logs any exception through the class's Serilog context and rethrows it unchanged, so
 * callers still see the failure. Rows can be addressed by Id or by Key, and the key-based updates
 * touch every row whose Key matches.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Dapper;
using IxdaFen.BasicStructure.Entities;
using IxdaFen.BasicStructure.Helpers;
using ILogger = Serilog.ILogger;

namespace IxdaFen.BasicStructure.DataAccess.Controller
{
    public class ParcelLockerSettingsDataController
    {
        /// <summary>
        /// Built on each access from the global Serilog logger, so it follows whatever Log.Logger
        /// holds at that moment rather than the one present when the type loaded.
        /// </summary>
        private static ILogger Logger => Serilog.Log.Logger.ForContext<ParcelLockerSettingsDataController>();

        /// <summary>
        /// Sole dependency; every query and command goes through it, and the controller keeps no
        /// other state.
        /// </summary>
        private readonly ISqLiteRepository _sqLiteRepository;

        public ParcelLockerSettingsDataController(ISqLiteRepository sqLiteRepository)
        {
            _sqLiteRepository = sqLiteRepository;
        }


        /// <summary>
        /// Create entity into ParcelLockerSettings
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        public async Task<bool> CreateAsync(ParcelLockerSettings model)
        {
            try
            {
                var parameters = new DynamicParameters();
                // The Guid goes in as its default text form, which GetByIdAsync later matches
                // without regard to letter case.
                parameters.Add("@Id", model.Id.ToString());
                parameters.Add("@Key", model.Key);
                // ValueType travels beside Value as a separate column; this class stores both as
                // given and never converts Value by it.
                parameters.Add("@ValueType", model.ValueType);
                parameters.Add("@Value", model.Value);
                parameters.Add("@Enabled", model.Enabled);
                // Order is quoted in the SQL below because ORDER is an SQL keyword; the parameter
                // name needs no quoting.
                parameters.Add("@Order", model.Order);

                // Inserts one row with all six columns from the model; the Id comes from the model
                // as is, nothing is generated here.
                var result = await _sqLiteRepository.ExecuteNonQueryBoolAsync(@"
                        INSERT INTO ParcelLockerSettings (
                             Id,
                             Key,
                             ValueType,
                             Value,
                             Enabled,
                             ""Order""
                         ) VALUES (
                             @Id,
                             @Key,
                             @ValueType,
                             @Value,
                             @Enabled,
                             @Order
                             )
                    ", parameters);

                return result;
            }
            catch (Exception e)
            {
                // Logs through the Here-extended logger, then throw; rethrows the same exception
                // with its stack trace intact.
                Logger.Here().Error(e, e.Message);
                throw;
            }
        }

        /// <summary>
        /// Gets entity of ParcelLockerSettings by id
        /// </summary>
        /// <param name="id">setting's id</param>
        /// <returns>entity</returns>
        /// <exception cref="Exception"></exception>
        public async Task<ParcelLockerSettings> GetByIdAsync(Guid id)
        {
            try
            {
                var parameters = new DynamicParameters();
                // The id is compared as text; COLLATE NOCASE lets an upper-case stored Guid match
                // the lower-case string ToString produces.
                parameters.Add("@Id", id.ToString());

                // Selects every column so Dapper can fill the whole entity by column name.
                var entity = await _sqLiteRepository.GetOneAsync<ParcelLockerSettings>(@"
                        SELECT *
                        FROM ParcelLockerSettings AS B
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
        /// Gets entity of ParcelLockerSettings by key
        /// </summary>
        /// <param name="key">setting's key</param>
        /// <returns>entity</returns>
        /// <exception cref="Exception"></exception>
        public async Task<ParcelLockerSettings> GetByKeyAsync(string key)
        {
            try
            {
                var parameters = new DynamicParameters();
                // Keys match case-insensitively below, so asking for "Port" finds a row stored as
                // "port".
                parameters.Add("@Key", key);

                var entity = await _sqLiteRepository.GetOneAsync<ParcelLockerSettings>(@"
                        SELECT *
                        FROM ParcelLockerSettings AS B
                        WHERE Key = @Key COLLATE NOCASE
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
        /// Gets entity of ParcelLockerSettings by key and get only Value
        /// </summary>
        /// <param name="key">setting's key</param>
        /// <returns>value of entity</returns>
        /// <exception cref="Exception"></exception>
        public async Task<string> GetValueByKeyAsync(string key)
        {
            try
            {
                var parameters = new DynamicParameters();
                parameters.Add("@Key", key);

                // Only the Value column is read and mapped straight to string, skipping the
                // entity; ValueType is not returned, so the caller must know how to read the text.
                var entity = await _sqLiteRepository.GetOneAsync<string>(@"
                        SELECT Value
                        FROM ParcelLockerSettings AS B
                        WHERE Key = @Key COLLATE NOCASE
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
        /// Gets all entity of ParcelLockerSettings
        /// </summary>
        /// <returns>enumerable of entity</returns>
        /// <exception cref="Exception"></exception>
        public async Task<IEnumerable<ParcelLockerSettings>> GetAllAsync()
        {
            try
            {
                // The statement has no placeholders, so null is passed for parameters; there is no
                // ORDER BY, so rows come back in whatever order SQLite returns them.
                var entity = await _sqLiteRepository.GetManyAsync<ParcelLockerSettings>(@"
                        SELECT * FROM ParcelLockerSettings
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
        /// Update entity
        /// </summary>
        /// <param name="model">entity</param>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        public async Task<bool> UpdateAsync(ParcelLockerSettings model)
        {
            try
            {
                var parameters = new DynamicParameters();
                // Every column except Id is overwritten from the model, so fields left at their
                // defaults on the model replace the stored values.
                parameters.Add("@Id", model.Id.ToString());
                parameters.Add("@Key", model.Key);
                parameters.Add("@ValueType", model.ValueType);
                parameters.Add("@Value", model.Value);
                // Enabled and Order come straight from the model; this method does not read the
                // current row first.
                parameters.Add("@Enabled", model.Enabled);
                parameters.Add("@Order", model.Order);

                // The Id match here carries no COLLATE NOCASE, so it follows the column's own
                // collation rather than the case-insensitive match GetByIdAsync uses.
                var result = await _sqLiteRepository.ExecuteNonQueryBoolAsync(@"
                        UPDATE ParcelLockerSettings 
                        SET Key = @Key,
                        ValueType = @ValueType, 
                        Value = @Value,
                        Enabled = @Enabled,
                        ""Order"" = @Order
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
        /// Updates status into entity of ParcelLockerSettings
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
                // Touches only Enabled; Key, ValueType, Value and Order keep their stored values.
                parameters.Add("@Id", id.ToString());
                parameters.Add("@Enabled", enabled);

                // Matches by Id text as Update and Delete do, without the NOCASE collation the Id
                // lookup uses.
                var result = await _sqLiteRepository.ExecuteNonQueryBoolAsync(@"
                        UPDATE ParcelLockerSettings 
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
        /// Updates status into entity of ParcelLockerSettings
        /// </summary>
        /// <param name="key">entity's key</param>
        /// <param name="enabled">entity's status</param>
        /// <returns>true for succeed alternative false</returns>
        /// <exception cref="Exception"></exception>
        public async Task<bool> UpdateEnabledStatusAsync(string key, bool enabled)
        {
            try
            {
                var parameters = new DynamicParameters();
                // Overload keyed by name: Key is compared without COLLATE NOCASE, unlike
                // GetByKeyAsync, and every row with that Key is updated.
                parameters.Add("@Key", key);
                parameters.Add("@Enabled", enabled);

                var result = await _sqLiteRepository.ExecuteNonQueryBoolAsync(@"
                        UPDATE ParcelLockerSettings 
                        SET Enabled = @Enabled
                        Where Key = @Key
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
        /// Updates value and its type into entity of ParcelLockerSettings
        /// </summary>
        /// <param name="key">entity's key</param>
        /// <param name="valueType">entity's value type</param>
        /// <param name="value">entity's value</param>
        /// <returns>true for succeed alternative false</returns>
        /// <exception cref="Exception"></exception>
        public async Task<bool> UpdateValueAsync(string key, string valueType, string value)
        {
            try
            {
                // Writes Value and ValueType together and leaves Enabled and Order untouched; rows
                // are found by Key under the column's own collation.
                var parameters = new DynamicParameters();
                parameters.Add("@Key", key);
                parameters.Add("@ValueType", valueType);
                parameters.Add("@Value", value);

                var result = await _sqLiteRepository.ExecuteNonQueryBoolAsync(@"
                        UPDATE ParcelLockerSettings 
                        SET ValueType = @ValueType,
                        Value = @Value
                        Where Key = @Key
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
        /// Updates value, its type and status into entity of ParcelLockerSettings
        /// </summary>
        /// <param name="key">entity's key</param>
        /// <param name="valueType">entity's value type</param>
        /// <param name="value">entity's value</param>
        /// <param name="enabled">entity's status</param>
        /// <returns>true for succeed alternative false</returns>
        /// <exception cref="Exception"></exception>
        public async Task<bool> UpdateValueAndEnabledStatusAsync(string key, string valueType, string value, bool enabled)
        {
            try
            {
                // Same as UpdateValueAsync plus Enabled, in one statement, so the three columns
                // change together for every row with that Key.
                var parameters = new DynamicParameters();
                parameters.Add("@Key", key);
                parameters.Add("@ValueType", valueType);
                parameters.Add("@Value", value);
                parameters.Add("@Enabled", enabled);

                var result = await _sqLiteRepository.ExecuteNonQueryBoolAsync(@"
                        UPDATE ParcelLockerSettings 
                        SET ValueType = @ValueType,
                        Value = @Value,
                        Enabled = @Enabled
                        Where Key = @Key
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
        /// Deletes entity of ParcelLockerSettings
        /// </summary>
        /// <param name="id">setting's id</param>
        /// <returns>true for succeed alternative false</returns>
        /// <exception cref="Exception"></exception>
        public async Task<bool> DeleteAsync(Guid id)
        {
            try
            {
                var parameters = new DynamicParameters();
                // Deletes by Id text without COLLATE NOCASE, so only a row whose stored Id text
                // matches under the column's collation is removed.
                parameters.Add("@Id", id.ToString());

                var result = await _sqLiteRepository.ExecuteNonQueryBoolAsync(@"
                        DELETE FROM ParcelLockerSettings WHERE Id = @Id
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
        /// Removes all entity of ParcelLockerSettings
        /// </summary>
        /// <returns>true for succeed alternative false</returns>
        /// <exception cref="Exception"></exception>
        public async Task<bool> RemoveAll()
        {
            try
            {
                // No WHERE clause, so every settings row is deleted; null is passed because the
                // statement has no parameters.
                var result = await _sqLiteRepository.ExecuteNonQueryBoolAsync(@"
                        DELETE FROM ParcelLockerSettings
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
