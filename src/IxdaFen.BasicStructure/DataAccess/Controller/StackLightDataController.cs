/*
 * Persists stack-light records to the SQLite table StacksLight through an injected repository, one
 * parameterised SQL statement per method. Each method fills a Dapper DynamicParameters bag,
 * storing Guid keys as their default string form so that lookups compare text with text. It then
 * returns the repository's task without awaiting it. Write methods return the repository's bool
 * task, and read methods map rows onto StackLightModel. The methods share no mutable state, and
 * none of them requires another to run first.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Dapper;
using IxdaFen.BasicStructure.Entities;
using IxdaFen.BasicStructure.Helpers;
using Serilog;

namespace IxdaFen.BasicStructure.DataAccess.Controller
{
    /// <summary>
    /// Data-access class for the StacksLight table; rows are keyed by Id and can also be addressed
    /// as a group through StackId.
    /// </summary>
    public class StackLightDataController
    {
        /// <summary>
        /// Runs every statement issued here; set once in the constructor and never replaced.
        /// </summary>
        private readonly ISqLiteRepository _sqLiteRepository;

        /// <summary>
        /// Builds a logger tagged with this class as its source context on each access, so it
        /// follows whatever Log.Logger is configured at the time of the call.
        /// </summary>
        private static ILogger Logger
        {
            get { return Log.Logger.ForContext<StackLightDataController>(); }
        }

        /// <summary>
        /// Stores the repository without a null check, so a null argument only shows up when the
        /// first method runs.
        /// </summary>
        public StackLightDataController(ISqLiteRepository sqLiteRepository)
        {
            _sqLiteRepository = sqLiteRepository;
        }

        /// <summary>
        /// Inserts a new row from every field of the model; the statement has no conflict clause,
        /// so a row that already has this Id makes the repository call fail.
        /// </summary>
        public Task<bool> CreateAsync(StackLightModel model)
        {
            // The task is returned without await, so this catch logs only exceptions raised before
            // the task is handed back, such as a null model; failures during execution reach the
            // caller through the returned task.
            try
            {
                var parameter = new DynamicParameters();
                // Guid.ToString() gives the 36-character hyphenated lowercase form, which must
                // match how Id values are stored for the WHERE clauses in the other methods to
                // find rows.
                parameter.Add("@Id", model.Id.ToString());
                parameter.Add("@StackId", model.StackId.ToString());
                parameter.Add("@ControllerSlaveId", model.ControllerSlaveId);
                parameter.Add("@StartRange", model.StartRange);
                parameter.Add("@EndRange", model.EndRange);
                parameter.Add("@Enabled", model.Enabled);

                return _sqLiteRepository.ExecuteNonQueryBoolAsync(@"
                    INSERT INTO StacksLight (
                        Id,
                        StackId,
                        ControllerSlaveId,
                        StartRange,
                        EndRange,
                        Enabled) 
                      VALUES (
                        @Id,
                        @StackId,
                        @ControllerSlaveId,
                        @StartRange,
                        @EndRange,
                        @Enabled)
                    ", parameter);
            }
            catch (Exception ex)
            {
                Logger.Here().Error(ex, ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Overwrites every column except Id on the row whose Id matches; Id itself is the lookup
        /// key here and is changed only through UpdateIdAsync.
        /// </summary>
        public Task<bool> UpdateAsync(StackLightModel model)
        {
            try
            {
                var parameter = new DynamicParameters();
                parameter.Add("@Id", model.Id.ToString());
                parameter.Add("@StackId", model.StackId.ToString());
                parameter.Add("@ControllerSlaveId", model.ControllerSlaveId);
                parameter.Add("@StartRange", model.StartRange);
                parameter.Add("@EndRange", model.EndRange);
                parameter.Add("@Enabled", model.Enabled);

                return _sqLiteRepository.ExecuteNonQueryBoolAsync(@"
                        UPDATE StacksLight 
                        SET StackId = @StackId,
                        ControllerSlaveId=@ControllerSlaveId,
                        StartRange = @StartRange, 
                        EndRange = @EndRange,
                        Enabled = @Enabled
                        Where Id = @Id
                    ", parameter);
            }
            catch (Exception ex)
            {
                Logger.Here().Error(ex, ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Re-keys a single row by replacing its Id; if no row has oldId, the statement changes
        /// nothing.
        /// </summary>
        public Task<bool> UpdateIdAsync(Guid oldId, Guid newId)
        {
            try
            {
                var parameter = new DynamicParameters();
                parameter.Add("@OldId", oldId.ToString());
                parameter.Add("@NewId", newId.ToString());

                return _sqLiteRepository.ExecuteNonQueryBoolAsync(@"
                        UPDATE StacksLight 
                        SET Id = @NewId
                        Where Id = @OldId
                    ", parameter);
            }
            catch (Exception ex)
            {
                Logger.Here().Error(ex, ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Applies the model's slave id, range and enabled flag to every row that shares
        /// model.StackId, so several rows change at once if a stack has more than one.
        /// </summary>
        public Task<bool> UpdateByStackIdAsync(StackLightModel model)
        {
            try
            {
                var parameter = new DynamicParameters();
                parameter.Add("@Id", model.Id.ToString());
                parameter.Add("@StackId", model.StackId.ToString());
                parameter.Add("@ControllerSlaveId", model.ControllerSlaveId);
                parameter.Add("@StartRange", model.StartRange);
                parameter.Add("@EndRange", model.EndRange);
                parameter.Add("@Enabled", model.Enabled);

                return _sqLiteRepository.ExecuteNonQueryBoolAsync(@"
                        UPDATE StacksLight 
                        SET ControllerSlaveId=@ControllerSlaveId,
                        StartRange = @StartRange,
                        EndRange = @EndRange,
                        Enabled = @Enabled
                        Where StackId = @StackId
                    ", parameter);
            }
            catch (Exception ex)
            {
                Logger.Here().Error(ex, ex.Message);
                throw;
            }
        }
        
        /// <summary>
        /// Inserts the row, or updates it in place if its Id already exists, in a single statement
        /// using SQLite's upsert syntax.
        /// </summary>
        public Task<bool> InsertOrUpdateAsync(StackLightModel model)
        {
            try
            {
                var parameter = new DynamicParameters();
                parameter.Add("@Id", model.Id.ToString());
                parameter.Add("@StackId", model.StackId.ToString());
                parameter.Add("@ControllerSlaveId", model.ControllerSlaveId);
                parameter.Add("@StartRange", model.StartRange);
                parameter.Add("@EndRange", model.EndRange);
                parameter.Add("@Enabled", model.Enabled);

                // ON CONFLICT(Id) needs a unique or primary-key constraint on Id in SQLite. The
                // trailing WHERE compares the existing row's Id with @Id, which always holds for
                // the conflicting row, so the update always applies.
                return _sqLiteRepository.ExecuteNonQueryBoolAsync(@"
                        INSERT INTO StacksLight (Id, StackId, ControllerSlaveId, StartRange, EndRange, Enabled) 
                        VALUES(@Id, @StackId, @ControllerSlaveId, @StartRange, @EndRange, @Enabled)
                        ON CONFLICT(Id) DO UPDATE
                        SET ControllerSlaveId=@ControllerSlaveId,
                        StackId = @StackId,
                        StartRange = @StartRange,
                        EndRange = @EndRange,
                        Enabled = @Enabled
                        Where Id = @Id
                    ", parameter);
            }
            catch (Exception ex)
            {
                Logger.Here().Error(ex, ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Deletes every row in the table; the statement takes no parameters, so null is passed
        /// instead of a parameter bag.
        /// </summary>
        public Task<bool> RemoveAll()
        {
            try
            {
                return _sqLiteRepository.ExecuteNonQueryBoolAsync(@"
                        DELETE FROM StacksLight
                    ", null);
            }
            catch (Exception ex)
            {
                Logger.Here().Error(ex, ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Deletes the row whose stored Id string matches id.
        /// </summary>
        public Task<bool> DeleteAsync(Guid id)
        {
            try
            {
                var parameter = new DynamicParameters();
                parameter.Add("@Id", id.ToString());

                return _sqLiteRepository.ExecuteNonQueryBoolAsync(@"
                        DELETE FROM StacksLight WHERE Id = @Id
                    ", parameter);
            }
            catch (Exception ex)
            {
                Logger.Here().Error(ex, ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Deletes all rows belonging to the given stack, which may be zero, one or several rows.
        /// </summary>
        public Task<bool> DeleteByStackIdAsync(Guid stackId)
        {
            try
            {
                var parameter = new DynamicParameters();
                parameter.Add("@StackId", stackId.ToString());

                return _sqLiteRepository.ExecuteNonQueryBoolAsync(@"
                        DELETE FROM StacksLight WHERE StackId = @StackId
                    ", parameter);
            }
            catch (Exception ex)
            {
                Logger.Here().Error(ex, ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Fetches the row whose Id matches and maps its columns onto StackLightModel by name
        /// through SELECT *.
        /// </summary>
        public Task<StackLightModel> GetByIdAsync(Guid Id)
        {
            try
            {
                var parameter = new DynamicParameters();
                parameter.Add("@Id", Id.ToString());

                return _sqLiteRepository.GetOneAsync<StackLightModel>(@"
                        SELECT * FROM StacksLight WHERE Id = @Id
                    ", parameter);
            }
            catch (Exception ex)
            {
                Logger.Here().Error(ex, ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Looks up by StackId, which can match several rows, yet asks the repository for a single
        /// model.
        /// </summary>
        public Task<StackLightModel> GetByStackIdAsync(Guid stackId)
        {
            try
            {
                var parameter = new DynamicParameters();
                parameter.Add("@StackId", stackId.ToString());

                return _sqLiteRepository.GetOneAsync<StackLightModel>(@"
                        SELECT * FROM StacksLight WHERE StackId = @StackId
                    ", parameter);
            }
            catch (Exception ex)
            {
                Logger.Here().Error(ex, ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Returns every row of the table mapped to StackLightModel; no ORDER BY is given, so the
        /// order of the rows is whatever SQLite produces.
        /// </summary>
        public Task<IEnumerable<StackLightModel>> GetAll()
        {
            try
            {
                return _sqLiteRepository.GetManyAsync<StackLightModel>(@"
                        SELECT * FROM StacksLight
                    ", null);
            }
            catch (Exception ex)
            {
                Logger.Here().Error(ex, ex.Message);
                throw;
            }
        }
    }

}
