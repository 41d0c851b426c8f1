/*
 * Persists box records in the SQLite Boxes table and reads them back, turning each call into a
 * parameterised SQL statement that is handed to the injected repository. Write methods build a
 * Dapper DynamicParameters set from a BoxBase or from ids and return the repository's bool task,
 * while read methods map rows into BoxBase or BoxBaseExt. Guids are bound as text and enums as
 * integers, so rows are keyed by the string form of the Guid. Some statements also touch the Locks
 * table, and one read sums usage from BoxClientStatistic, so those tables share the box id as a
 * link. No state is shared between calls apart from the repository and the logger.
 */
using Dapper;
using IxdaFen.BasicStructure.Entities;
using IxdaFen.BasicStructure.Enums;
using IxdaFen.BasicStructure.Helpers;
using Serilog;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IxdaFen.BasicStructure.DataAccess.Controller
{
    public class BoxesDataController
    {
        private readonly ISqLiteRepository _sqLiteRepository;
        /// <summary>
        /// Being an expression-bodied static property, this builds a context logger from whatever
        /// Serilog.Log.Logger is at the moment of each access, so a logger configured after
        /// construction is still picked up.
        /// </summary>
        private static ILogger Logger => Serilog.Log.Logger.ForContext<BoxesDataController>();
        public BoxesDataController(ISqLiteRepository sqLiteRepository)
        {
            _sqLiteRepository = sqLiteRepository;
        }

        //create
        public Task<bool> CreateAsync(BoxBase model)
        {
            // The task is returned without being awaited, so this catch only sees exceptions
            // raised before the task exists, such as a null model or a synchronous repository
            // failure; faults inside the returned task reach the awaiting caller without being
            // logged here. The same holds for every method below.
            try
            {
                var param = new DynamicParameters();
                param.Add("@Id", model.Id.ToString());
                param.Add("@Number", model.Number);
                // Guid.Empty is stored as SQL NULL, so a box with no stack has a NULL StackId
                // instead of a string of zeros; a StackId of any other value is stored as its
                // string form.
                param.Add("@StackId", model.StackId == Guid.Empty ? null : model.StackId.ToString());
                // Type and Status are stored as their underlying integer values, so renumbering
                // either enum changes the meaning of rows already saved.
                param.Add("@Type", (int)model.Type);
                param.Add("@Size", model.Size);
                param.Add("@Width", model.Width);
                param.Add("@OrderBy", model.OrderBy);
                param.Add("@Disable", model.Disable);
                param.Add("@IsMaster", model.IsMaster);
                param.Add("@Status", (int)model.Status);
                param.Add("@DesireTemperature", model.DesireTemperature);
                param.Add("@OpenTime", model.OpenTime);


                // A plain INSERT, so a model whose Id already exists hits the uniqueness on Id
                // that the ON CONFLICT(Id) clause in InsertOrUpdateAsync depends on; use that
                // method when the row may already be there.
                return _sqLiteRepository.ExecuteNonQueryBoolAsync(@"
                        INSERT INTO Boxes (Id, Number, StackId, Size, Width, OrderBy, Disable, IsMaster, Status, Type, DesireTemperature, OpenTime) 
                        VALUES (@Id, @Number, @StackId, @Size, @Width, @OrderBy, @Disable, @IsMaster, @Status, @Type, @DesireTemperature, @OpenTime)
                    ", param);
            }
            catch (Exception ex)
            {
                Logger.Here().Error(ex, ex.Message);
                throw;
            }
        }

        public Task<bool> UpdateAsync(BoxBase model)
        {
            try
            {
                var param = new DynamicParameters();
                param.Add("@Id", model.Id.ToString());
                param.Add("@Number", model.Number);
                param.Add("@StackId", model.StackId == Guid.Empty ? null : model.StackId.ToString());
                param.Add("@Type", (int)model.Type);
                param.Add("@Size", model.Size);
                param.Add("@Width", model.Width);
                param.Add("@OrderBy", model.OrderBy);
                param.Add("@Disable", model.Disable);
                param.Add("@IsMaster", model.IsMaster);
                param.Add("@Status", (int)model.Status);
                param.Add("@DesireTemperature", model.DesireTemperature);
                param.Add("@OpenTime", model.OpenTime);

                // Overwrites every column except Id from the model, so fields left at their
                // defaults in the model replace the stored values; a missing Id simply updates no
                // row.
                return _sqLiteRepository.ExecuteNonQueryBoolAsync(@"
                        UPDATE Boxes 
                        SET Number = @Number,
                        StackId = @StackId, 
                        Type = @Type,
                        Size = @Size,
                        Width = @Width,
                        OrderBy = @OrderBy,
                        Disable = @Disable,
                        IsMaster = @IsMaster,
                        Status = @Status,
                        DesireTemperature = @DesireTemperature,
                        OpenTime = @OpenTime
                        Where Id = @Id
                    ", param);
            }
            catch (Exception ex)
            {
                Logger.Here().Error(ex, ex.Message);
                throw;
            }
        }

        public Task<bool> InsertOrUpdateAsync(BoxBase model)
        {
            try
            {
                var param = new DynamicParameters();
                param.Add("@Id", model.Id.ToString());
                param.Add("@Number", model.Number);
                param.Add("@StackId", model.StackId == Guid.Empty ? null : model.StackId.ToString());
                param.Add("@Type", (int)model.Type);
                param.Add("@Size", model.Size);
                param.Add("@Width", model.Width);
                param.Add("@OrderBy", model.OrderBy);
                param.Add("@Disable", model.Disable);
                param.Add("@IsMaster", model.IsMaster);
                param.Add("@Status", (int)model.Status);
                param.Add("@DesireTemperature", model.DesireTemperature);
                param.Add("@OpenTime", model.OpenTime);

                // Upsert keyed on Id: a new Id inserts a row, an existing one has all other
                // columns replaced with the same values an UpdateAsync call would write. The
                // statement only works because Id carries a unique or primary key constraint.
                return _sqLiteRepository.ExecuteNonQueryBoolAsync(@"
                        INSERT INTO Boxes (Id, Number, StackId, Type, Size, Width, DesireTemperature, OpenTime, Disable, OrderBy, IsMaster, Status)
                        VALUES(@Id, @Number, @StackId, @Type, @Size, @Width, @DesireTemperature, @OpenTime, @Disable, @OrderBy, @IsMaster, @Status)
                        ON CONFLICT(Id) DO UPDATE 
                        SET Number = @Number,
                        StackId = @StackId, 
                        Type = @Type,
                        Size = @Size,
                        Width = @Width,    
                        OrderBy = @OrderBy,
                        Disable = @Disable,
                        IsMaster = @IsMaster,
                        Status = @Status,
                        DesireTemperature = @DesireTemperature,
                        OpenTime = @OpenTime
                        Where Id = @Id
                    ", param);
            }
            catch (Exception ex)
            {
                Logger.Here().Error(ex, ex.Message);
                throw;
            }
        }
        /// <summary>
        /// Changes only Status, leaving every other column as stored, which suits callers that know
        /// just the box id and its new state.
        /// </summary>
        public Task<bool> UpdateAsync(Guid boxId, BoxStatus boxStatus)
        {
            try
            {
                var param = new DynamicParameters();
                param.Add("@Id", boxId.ToString());
                param.Add("@Status", (int)boxStatus);

                return _sqLiteRepository.ExecuteNonQueryBoolAsync(@"
                        UPDATE Boxes 
                        SET Status = @Status
                        Where Id = @Id
                    ", param);
            }
            catch (Exception ex)
            {
                Logger.Here().Error(ex, ex.Message);
                throw;
            }
        }
        public Task<bool> RemoveByStackId(Guid stackId)
        {
            try
            {
                var param = new DynamicParameters();
                param.Add("@StackId", stackId.ToString());

                // Removes every box whose StackId column equals the given stack id, as text.
                return _sqLiteRepository.ExecuteNonQueryBoolAsync(@"
                        DELETE
                        FROM Boxes
                        WHERE StackId = $StackId
                    ", param);
            }
            catch (Exception ex)
            {
                Logger.Here().Here().Error(ex, ex.Message);
                throw;
            }
        }

        public Task<bool> RemoveAll()
        {
            try
            {
                // No parameters are needed, so null is passed; every row in Boxes is deleted,
                // while Locks rows keep whatever BoxId they held.
                return _sqLiteRepository.ExecuteNonQueryBoolAsync(@"
                        DELETE FROM Boxes
                    ", null);
            }
            catch (Exception ex)
            {
                Logger.Here().Error(ex, ex.Message);
                throw;
            }
        }

        public Task<bool> DeleteAsync(Guid boxId)
        {
            try
            {
                var param = new DynamicParameters();
                param.Add("@Id", boxId.ToString());

                // Locks pointing at the box are detached first so no lock keeps the id of a
                // removed box; both statements run in one command text that shares the @Id
                // parameter.
                return _sqLiteRepository.ExecuteNonQueryBoolAsync(@"
                        UPDATE Locks 
                        SET BoxId = NULL
                        WHERE BoxId = @Id;
                        DELETE FROM Boxes WHERE Id = @Id
                    ", param);
            }
            catch (Exception ex)
            {
                Logger.Here().Error(ex, ex.Message);
                throw;
            }
        }

        public Task<IEnumerable<BoxBase>> GetAllAsync()
        {
            try
            {
                return _sqLiteRepository.GetManyAsync<BoxBase>(@"
                        SELECT * FROM Boxes
                    ", null);
            }
            catch (Exception ex)
            {
                Logger.Here().Error(ex, ex.Message);
                throw;
            }
        }

        /// <summary>
        /// COLLATE NOCASE makes the text comparison ignore letter case, so a stack id stored in
        /// upper case still matches the lower-case string that Guid.ToString produces.
        /// </summary>
        public Task<IEnumerable<BoxBase>> GetByStackIdAsync(Guid stakId)
        {
            try
            {
                var param = new DynamicParameters();
                param.Add("@StackId", stakId.ToString());

                return _sqLiteRepository.GetManyAsync<BoxBase>(@"
                        SELECT B.*	                                                   
                        FROM Boxes AS B
                        WHERE StackId = @StackId COLLATE NOCASE 
                    ", param);
            }
            catch (Exception ex)
            {
                Logger.Here().Error(ex, ex.Message);
                throw;
            }
        }

        public Task<IEnumerable<BoxBase>> GetAllWithoutMasterAsync()
        {
            try
            {
                // Filters out the master box by its IsMaster flag, which the write methods store
                // from model.IsMaster.
                return _sqLiteRepository.GetManyAsync<BoxBase>(@"
                        SELECT * FROM Boxes WHERE IsMaster = 0
                    ", null);
            }
            catch (Exception ex)
            {
                Logger.Here().Error(ex, ex.Message);
                throw;
            }
        }
        /// <summary>
        /// Id is matched without regard to case, for the same reason as in GetByStackIdAsync.
        /// </summary>
        public Task<BoxBase> GetByIdAsync(Guid boxId)
        {
            try
            {
                var param = new DynamicParameters();
                param.Add("@Id", boxId.ToString());

                return _sqLiteRepository.GetOneAsync<BoxBase>(@"
                        SELECT *
                        FROM Boxes AS B
                        WHERE Id = @Id COLLATE NOCASE
                    ", param);
            }
            catch (Exception ex)
            {
                Logger.Here().Error(ex, ex.Message);
                throw;
            }
        }
        public Task<BoxBase> GetByNumberAsync(int boxNumber)
        {
            try
            {
                var param = new DynamicParameters();
                // The number is bound as a string and compared against the Number column.
                param.Add("@BoxNumber", boxNumber.ToString());

                return _sqLiteRepository.GetOneAsync<BoxBase>(@"
                        SELECT *
                        FROM Boxes AS B
                        WHERE Number = @BoxNumber COLLATE NOCASE
                    ", param);
            }
            catch (Exception ex)
            {
                Logger.Here().Error(ex, ex.Message);
                throw;
            }
        }

        public Task<IEnumerable<BoxBaseExt>> GetAllEnabledAsync()
        {
            try
            {
                // The inner join keeps only boxes that have at least one lock, and DISTINCT
                // collapses a box with several locks into one row, since its summed usage is the
                // same on each. The correlated subquery totals QuantityOfUse per box and IFNULL
                // turns a box with no statistics into 0. For example, a box with two locks and
                // statistic rows of 3 and 5 yields a single row with QuantityOfUse 8.
                return _sqLiteRepository.GetManyAsync<BoxBaseExt>(@"
                        SELECT DISTINCT B.*, 
                        IFNULL((SELECT SUM(QuantityOfUse)
	                        FROM BoxClientStatistic as BCS
	                        WHERE BCS.BoxId = B.Id
	                        GROUP BY BCS.BoxId ), 0) QuantityOfUse
                        FROM Boxes as B
                        INNER JOIN Locks as L on L.BoxId = B.Id
                        WHERE B.Disable = 0 AND B.IsMaster = 0
                    ", null);
            }
            catch (Exception ex)
            {
                Logger.Here().Error(ex, ex.Message);
                throw;
            }
        }

        public Task<BoxBase> GetByLockIdAsync(Guid lockId)
        {
            try
            {
                var param = new DynamicParameters();
                param.Add("@LockId", lockId.ToString());

                // The lock id sits in the join condition, so the only box returned is the one that
                // lock's BoxId points at.
                return _sqLiteRepository.GetOneAsync<BoxBase>(@"
                        SELECT B.* 
                        FROM Boxes as B
                        INNER JOIN Locks as L on L.BoxId = B.Id AND L.Id = @LockId
                        LIMIT 1 COLLATE NOCASE
                    ", param);
            }
            catch (Exception ex)
            {
                Logger.Here().Error(ex, ex.Message);
                throw;
            }
        }

        public Task<bool> UpdateDisableStatusForBox(Guid boxId, bool isDisable)
        {
            try
            {
                var param = new DynamicParameters();
                param.Add("@Id", boxId.ToString());
                param.Add("@Disable", isDisable);

                // Touches only the Boxes row; the box's locks keep their own Disable values,
                // unlike in UpdateDisableStatusForBoxAndLocks.
                return _sqLiteRepository.ExecuteNonQueryBoolAsync(@"
                        UPDATE Boxes
                        SET Disable = @Disable
                        WHERE Id = @Id
                    ", param);
            }
            catch (Exception ex)
            {
                Logger.Here().Error(ex, ex.Message);
                throw;
            }
        }

        public Task<bool> UpdateDisableStatusForBoxAndLocks(Guid boxId, bool isDisable)
        {
            try
            {
                var param = new DynamicParameters();
                param.Add("@Id", boxId.ToString());
                param.Add("@Disable", isDisable);

                // Sets the same Disable flag on the box and on every lock whose BoxId is that box,
                // keeping the two tables in step in one command.
                return _sqLiteRepository.ExecuteNonQueryBoolAsync(@"
                        UPDATE Boxes
                            SET Disable = @Disable
                        WHERE Id = @Id;
                        UPDATE Locks
                            SET Disable = @Disable
                        WHERE BoxId = @Id;
                    ", param);
            }
            catch (Exception ex)
            {
                Logger.Here().Error(ex, ex.Message);
                throw;
            }
        }

        public Task<bool> UpdateIdAsync(Guid oldId, Guid newId)
        {
            try
            {
                var param = new DynamicParameters();
                param.Add("@OldId", oldId.ToString());
                param.Add("@NewId", newId.ToString());

                // Rewrites only the Boxes row's key; rows in other tables, such as Locks or
                // BoxClientStatistic, that hold the old id are not changed by this statement.
                return _sqLiteRepository.ExecuteNonQueryBoolAsync(@"
                        UPDATE Boxes 
                        SET Id = @NewId
                        Where Id = @OldId
                    ", param);
            }
            catch (Exception ex)
            {
                Logger.Here().Error(ex, ex.Message);
                throw;
            }
        }
    }
}
