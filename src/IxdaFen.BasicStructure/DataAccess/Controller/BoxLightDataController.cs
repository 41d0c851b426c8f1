/*
 * Provides the SQLite data access for the BoxesLight table, where each row holds a light range
 * (StartRange, EndRange), an LED count and an Enabled flag for one box. Every method builds Dapper
 * parameters, turns Guid keys into text, and hands a SQL string to the shared ISqLiteRepository,
 * whose task it returns without awaiting. Rows can be addressed by their own Id or by BoxId, and
 * one query joins in the owning box and its stack's controller slave. Failures raised before the
 * task is returned are logged with the caller's location and rethrown.
 */
#region using
using Dapper;
using IxdaFen.BasicStructure.Entities;
using IxdaFen.BasicStructure.Helpers;
using Serilog;
using Serilog.Events;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
#endregion

namespace IxdaFen.BasicStructure.DataAccess.Controller
{
    public class BoxLightDataController
    {
        #region Private readonly properties

        /// <summary>
        /// Repository given to the constructor; every query in this class runs through it.
        /// </summary>
        private readonly ISqLiteRepository _sqLiteRepository;
        #endregion Private readonly properties

        #region Private static properties

        /// <summary>
        /// Expression-bodied, so each access reads the current global Log.Logger and tags it with
        /// this class as the source context.
        /// </summary>
        private static ILogger Logger => Log.Logger.ForContext<BoxLightDataController>();
        #endregion Private static properties


        /// <summary>
        /// The repository is stored as given, with no null check, so a null argument fails only at
        /// the first query.
        /// </summary>
        public BoxLightDataController(ISqLiteRepository sqLiteRepository)
        {
            _sqLiteRepository = sqLiteRepository;
        }

        /// <summary>
        /// Inserts one new row; an Id that already exists makes the statement fail rather than
        /// update, which is what InsertOrUpdateAsync is for.
        /// </summary>
        public Task<bool> CreateAsync(BoxLightModel model)
        {
            try
            {
                // Guids are bound as their default ToString text, 36 lower-case hex characters
                // with hyphens, so lookups elsewhere must bind Ids the same way for the text
                // comparison to match.
                var paramters = new DynamicParameters();

                paramters.Add("@Id", model.Id.ToString());
                paramters.Add("@BoxId", model.BoxId.ToString());
                paramters.Add("@StartRange", model.StartRange);
                paramters.Add("@EndRange", model.EndRange);
                paramters.Add("@CountLed", model.CountLed);
                paramters.Add("@Enabled", model.Enabled);
                // The task is returned without await, so the catch below sees only exceptions
                // thrown while building parameters or starting the call; an error inside the
                // running query surfaces to whoever awaits the task.
                return _sqLiteRepository
                            .ExecuteNonQueryBoolAsync(@"
                        INSERT INTO BoxesLight (
                            Id,
                            BoxId,
                            StartRange,
                            EndRange,
                            CountLed,
                            Enabled
                         ) VALUES (
                            @Id,
                            @BoxId,
                            @StartRange,
                            @EndRange,
                            @CountLed,
                            @Enabled
                            )
                    ", paramters);
            }
            catch (Exception ex)
            {
                LoggerHelper.Here(Logger).Error(ex, ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Rewrites every column except Id on the row whose Id matches; if no row has that Id, the
        /// statement changes nothing.
        /// </summary>
        public Task<bool> UpdateAsync(BoxLightModel model)
        {
            try
            {
                var paramters = new DynamicParameters();
                paramters.Add("@Id", model.Id.ToString());
                paramters.Add("@BoxId", model.BoxId.ToString());
                paramters.Add("@StartRange", model.StartRange);
                paramters.Add("@EndRange", model.EndRange);
                paramters.Add("@CountLed", model.CountLed);
                paramters.Add("@Enabled", model.Enabled);

                return _sqLiteRepository
                            .ExecuteNonQueryBoolAsync(@"
                        UPDATE BoxesLight 
                        SET BoxId = @BoxId,
                        StartRange = @StartRange,
                        EndRange = @EndRange,
                        CountLed = @CountLed,
                        Enabled = @Enabled
                        WHERE Id = @Id
                    ", paramters);
            }
            catch (Exception ex)
            {
                LoggerHelper.Here(Logger).Error(ex, ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Matches on BoxId rather than Id, so every row for that box gets the model's range, count
        /// and flag; BoxId is set to the value it already has.
        /// </summary>
        public Task<bool> UpdateByBoxIdAsync(BoxLightModel model)
        {
            try
            {
                var paramters = new DynamicParameters();
                // @Id is bound for symmetry with the other methods, but this statement does not
                // reference it, so the rows' Ids stay as they are.
                paramters.Add("@Id", model.Id.ToString());
                paramters.Add("@BoxId", model.BoxId.ToString());
                paramters.Add("@StartRange", model.StartRange);
                paramters.Add("@EndRange", model.EndRange);
                paramters.Add("@CountLed", model.CountLed);
                paramters.Add("@Enabled", model.Enabled);

                return _sqLiteRepository
                            .ExecuteNonQueryBoolAsync(@"
                        UPDATE BoxesLight 
                        SET BoxId = @BoxId,
                        StartRange = @StartRange,
                        EndRange = @EndRange,
                        CountLed = @CountLed,
                        Enabled = @Enabled
                        WHERE BoxId = @BoxId
                    ", paramters);
            }
            catch (Exception ex)
            {
                LoggerHelper.Here(Logger).Error(ex, ex.Message);
                throw;
            }

        }

        /// <summary>
        /// SQLite upsert: if the insert hits a conflict on Id, the existing row is updated in place
        /// instead. The ON CONFLICT(Id) target needs a primary key or unique constraint on Id, or
        /// SQLite rejects the statement.
        /// </summary>
        public Task<bool> InsertOrUpdateAsync(BoxLightModel model)
        {
            try
            {
                var paramters = new DynamicParameters();
                paramters.Add("@Id", model.Id.ToString());
                paramters.Add("@BoxId", model.BoxId.ToString());
                paramters.Add("@StartRange", model.StartRange);
                paramters.Add("@EndRange", model.EndRange);
                paramters.Add("@CountLed", model.CountLed);
                paramters.Add("@Enabled", model.Enabled);

                return _sqLiteRepository
                            .ExecuteNonQueryBoolAsync(@"
                        INSERT INTO 
                            BoxesLight (Id, BoxId, StartRange, EndRange, CountLed, Enabled) 
                        VALUES
                            (@Id, @BoxId, @StartRange, @EndRange, @CountLed, @Enabled)
                        ON CONFLICT(Id) DO UPDATE
                            SET BoxId = @BoxId,
                            StartRange = @StartRange,
                            EndRange = @EndRange,
                            CountLed = @CountLed,
                            Enabled = @Enabled
                        WHERE Id = @Id
                    ", paramters);
            }
            catch (Exception ex)
            {
                LoggerHelper.Here(Logger).Error(ex, ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Deletes every row in the table; no parameters are needed, so null is passed.
        /// </summary>
        public Task<bool> RemoveAll()
        {
            try
            {
                return _sqLiteRepository
                               .ExecuteNonQueryBoolAsync(@"
                        DELETE FROM BoxesLight
                    ", null);
            }
            catch (Exception ex)
            {
                LoggerHelper.Here(Logger).Error(ex, ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Deletes at most the one row with this Id; rows of the same box under other Ids remain.
        /// </summary>
        public Task<bool> DeleteAsync(Guid id)
        {
            try
            {
                var paramters = new DynamicParameters();
                paramters.Add("@Id", id.ToString());
                return _sqLiteRepository
                               .ExecuteNonQueryBoolAsync(@"
                        DELETE FROM BoxesLight WHERE Id = @Id
                    ", paramters);
            }

            catch (Exception ex)
            {
                LoggerHelper.Here(Logger).Error(ex, ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Deletes every row linked to the box, whatever their Ids.
        /// </summary>
        public Task<bool> DeleteByBoxIdAsync(Guid boxId)
        {
            try
            {
                var paramters = new DynamicParameters();
                paramters.Add("@BoxId", boxId.ToString());
                return _sqLiteRepository
                               .ExecuteNonQueryBoolAsync(@"
                        DELETE FROM BoxesLight WHERE BoxId = @BoxId
                    ", paramters);
            }

            catch (Exception ex)
            {
                LoggerHelper.Here(Logger).Error(ex, ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Reads by Id; SELECT * relies on Dapper mapping column names onto BoxLightModel
        /// properties.
        /// </summary>
        public Task<BoxLightModel> GetByIdAsync(Guid id)
        {
            try
            {
                var paramters = new DynamicParameters();
                paramters.Add("@Id", id.ToString());
                return _sqLiteRepository
                            .GetOneAsync<BoxLightModel>(@"
                        SELECT * FROM BoxesLight WHERE Id = @Id
                    ", paramters);
            }
            catch (Exception ex)
            {
                LoggerHelper.Here(Logger).Error(ex, ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Filters by BoxId; if a box has several rows, which one GetOneAsync returns is not fixed
        /// by this query, which has no ORDER BY.
        /// </summary>
        public Task<BoxLightModel> GetByBoxIdAsync(Guid boxId)
        {
            try
            {
                var paramters = new DynamicParameters();
                paramters.Add("@BoxId", boxId.ToString());
                return _sqLiteRepository
                            .GetOneAsync<BoxLightModel>(@"
                        SELECT * FROM BoxesLight WHERE BoxId = @BoxId
                    ", paramters);
            }
            catch (Exception ex)
            {
                LoggerHelper.Here(Logger).Error(ex, ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Starts from Boxes rather than BoxesLight, so a box with no light row still yields a row
        /// whose BL columns are null, and an unknown box id yields no row.
        /// </summary>
        public Task<BoxLightModelWithControllerSlaveId> GetWithControllerSlaveByBoxIdAsync(Guid boxId)
        {
            try
            {
                var paramters = new DynamicParameters();
                paramters.Add("@BoxId", boxId.ToString());
                // The correlated subquery fetches ControllerSlaveId from the StacksLight row for
                // the box's StackId; with no match it gives NULL, and with several matches SQLite
                // takes the first row found.
                return _sqLiteRepository
                            .GetOneAsync<BoxLightModelWithControllerSlaveId>(@"
                        SELECT 
	                        BL.*,
	                        (SELECT SL.ControllerSlaveId FROM StacksLight AS SL WHERE SL.StackId = B.StackId) AS ControllerSlaveId
                        FROM Boxes AS B
                        LEFT JOIN BoxesLight AS BL ON B.Id = BL.BoxId
                        WHERE B.Id = @BoxId
                    ", paramters);
            }
            catch (Exception ex)
            {
                LoggerHelper.Here(Logger).Error(ex, ex.Message);
                throw;
            }
        }
        /// <summary>
        /// Returns every row with no filter or ordering, so callers must not depend on the order.
        /// </summary>
        public Task<IEnumerable<BoxLightModel>> GetAllAsync()
        {
            try
            {
                return _sqLiteRepository
                            .GetManyAsync<BoxLightModel>(@"
                        SELECT * FROM BoxesLight
                    ", null);
            }
            catch (Exception ex)
            {
                LoggerHelper.Here(Logger).Error(ex, ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Rekeys a row by moving it from oldId to newId. If newId is already used and Id is
        /// unique, the update fails; if oldId is absent, nothing changes.
        /// </summary>
        public Task<bool> UpdateIdAsync(Guid oldId, Guid newId)
        {
            try
            {
                // Both Guids are bound as text, matching how CreateAsync stores Id, so an oldId
                // from GetByIdAsync finds its row.
                var paramters = new DynamicParameters();
                paramters.Add("@OldId", oldId.ToString());
                paramters.Add("@NewId", newId.ToString());
                return _sqLiteRepository
                            .ExecuteNonQueryBoolAsync(@"
                        UPDATE BoxesLight 
                        SET Id = @NewId
                        Where Id = @OldId
                    ", paramters);
            }
            catch (Exception ex)
            {
                LoggerHelper.Here(Logger).Error(ex, ex.Message);
                throw;
            }
        }
    }
}
