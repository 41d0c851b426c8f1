/*
 * Maps Lock entities to and from a SQLite Locks table. Each public method builds a parameterized
 * SQL statement, passes it to the injected ISqLiteRepository and returns that call's task without
 * awaiting it. Guids are written as their string form, and an empty ControllerId or BoxId is
 * stored as NULL; the unassigned-lock query and the box-clearing updates rely on that NULL.
 * Several lookups compare Guid text with COLLATE NOCASE so that stored ids in either letter case
 * still match. Every method logs and rethrows any exception raised while the statement is being
 * prepared.
 */
using Dapper;
using IxdaFen.BasicStructure.Entities;
using IxdaFen.BasicStructure.Helpers;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IxdaFen.BasicStructure.DataAccess.Controller
{
    public class LocksDataController
    {
        /// <summary>
        /// All methods share this repository. The constructor stores it as given and no method
        /// checks it for null, so a null repository surfaces as an exception on the first call,
        /// which is then logged and rethrown.
        /// </summary>
        readonly ISqLiteRepository _sqLiteRepository;
        /// <summary>
        /// Built on each access from the current global Serilog logger, so configuration applied
        /// after this class is constructed is still picked up; ForContext tags each entry with this
        /// type as its source context.
        /// </summary>
        private static Serilog.ILogger Logger => Serilog.Log.Logger.ForContext<LocksDataController>();

        public LocksDataController(ISqLiteRepository sqLiteRepository)
        {
            _sqLiteRepository = sqLiteRepository;
        }

        public Task<bool> CreateAsync(Lock model)
        {
            // Because the repository task is returned rather than awaited, this catch sees only
            // exceptions thrown while building parameters or starting the call; failures reported
            // through the returned task reach the caller without being logged here.
            try
            {
                var dynamicParams = new DynamicParameters();
                // Guid.ToString() gives the lowercase hyphenated form, for example
                // "3f2504e0-4f89-11d3-9a0c-0305e82c3301", and that text is what gets stored in Id.
                dynamicParams.Add("@Id", model.Id.ToString());
                // Guid.Empty is treated as no controller and stored as NULL, so a lock built
                // without a controller has no ControllerId to join on.
                dynamicParams.Add("@ControllerId", model.ControllerId == Guid.Empty ? null : model.ControllerId.ToString());
                dynamicParams.Add("@HardwareId", model.HardwareId);
                // The box uses the same mapping: an empty BoxId becomes NULL, which makes the lock
                // show up in GetAllNotUsedAsync.
                dynamicParams.Add("@BoxId", model.BoxId == Guid.Empty ? null : model.BoxId.ToString());
                dynamicParams.Add("@Disable", model.Disable);
                var query = @"
                        INSERT INTO Locks (Id, ControllerId, HardwareId, BoxId, Disable) VALUES (@Id, @ControllerId, @HardwareId, @BoxId, @Disable)
                    ";
                return _sqLiteRepository.ExecuteNonQueryBoolAsync(query, dynamicParams);
            }
            catch (Exception e)
            {
                Logger.Here().Error(e, e.Message);
                throw;
            }
        }

        /// <summary>
        /// Writes every column except Id for the row whose Id equals the model's id text exactly,
        /// with no NOCASE. All four columns are overwritten, so fields left at their defaults in
        /// the model replace the stored values.
        /// </summary>
        public Task<bool> UpdateAsync(Lock model)
        {
            try
            {
                var dynamicParams = new DynamicParameters();
                dynamicParams.Add("@Id", model.Id.ToString());
                dynamicParams.Add("@ControllerId", model.ControllerId == Guid.Empty ? null : model.ControllerId.ToString());
                dynamicParams.Add("@HardwareId", model.HardwareId);
                dynamicParams.Add("@BoxId", model.BoxId == Guid.Empty ? null : model.BoxId.ToString());
                dynamicParams.Add("@Disable", model.Disable);
                var query = @"
                        UPDATE Locks 
                        SET ControllerId = @ControllerId,
                            HardwareId = @HardwareId,
                            BoxId = @BoxId,
                            Disable = @Disable
                        Where Id = @Id
                    ";
                return _sqLiteRepository.ExecuteNonQueryBoolAsync(query, dynamicParams);
            }
            catch (Exception e)
            {
                Logger.Here().Error(e, e.Message);
                throw;
            }
        }

        public Task<bool> InsertOrUpdateAsync(Lock model)
        {
            try
            {
                var dynamicParams = new DynamicParameters();
                dynamicParams.Add("@Id", model.Id.ToString());
                dynamicParams.Add("@ControllerId", model.ControllerId == Guid.Empty ? null : model.ControllerId.ToString());
                dynamicParams.Add("@HardwareId", model.HardwareId);
                dynamicParams.Add("@BoxId", model.BoxId == Guid.Empty ? null : model.BoxId.ToString());
                dynamicParams.Add("@Disable", model.Disable);
                // SQLite upsert: a new Id inserts a row, while an existing Id takes the DO UPDATE
                // branch and overwrites the other four columns. SQLite accepts ON CONFLICT(Id)
                // only when Id carries a primary key or unique constraint.
                var query = @"
                          INSERT INTO Locks (Id, ControllerId, HardwareId, BoxId, Disable)
                          VALUES (@Id, @ControllerId, @HardwareId, @BoxId, @Disable)
                          ON CONFLICT(Id) DO UPDATE
                          SET ControllerId = @ControllerId,
                          HardwareId = @HardwareId,
                          BoxId = @BoxId,
                          Disable = @Disable
                          Where Id=@Id
                    ";
                return _sqLiteRepository.ExecuteNonQueryBoolAsync(query, dynamicParams);
            }
            catch (Exception e)
            {
                Logger.Here().Error(e, e.Message);
                throw;
            }
        }

        /// <summary>
        /// Deletes every row in Locks with no filter, so no parameters are needed.
        /// </summary>
        public Task<bool> RemoveAll()
        {
            try
            {
                var query = @"
                        DELETE FROM Locks
                    ";
                return _sqLiteRepository.ExecuteNonQueryBoolAsync(query);
            }
            catch (Exception e)
            {
                Logger.Here().Error(e, e.Message);
                throw;
            }
        }

        /// <summary>
        /// Looks up a single lock by exact text match on its Id, so the stored id must be in the
        /// same case that ToString produces.
        /// </summary>
        public Task<Lock> GetByIdAsync(Guid id)
        {
            try
            {
                var dynamicParams = new DynamicParameters();
                dynamicParams.Add("@Id", id.ToString());
                var query = @"
                        SELECT * FROM Locks WHERE Id = @Id
                    ";
                return _sqLiteRepository.GetOneAsync<Lock>(query, dynamicParams);
            }
            catch (Exception e)
            {
                Logger.Here().Error(e, e.Message);
                throw;
            }
        }

        public Task<IEnumerable<Lock>> GetAllAsync()
        {
            try
            {
                var query = @"
                        SELECT * FROM Locks
                    ";
                return _sqLiteRepository.GetManyAsync<Lock>(query);
            }
            catch (Exception e)
            {
                Logger.Here().Error(e, e.Message);
                throw;
            }
        }

        public Task<IEnumerable<Lock>> GetByBoxIdAsync(Guid boxId)
        {
            try
            {
                var dynamicParams = new DynamicParameters();
                dynamicParams.Add("@BoxId", boxId.ToString());
                // NOCASE makes the comparison ignore letter case, so a BoxId stored as uppercase
                // text still matches the lowercase parameter.
                var query = @"
                        SELECT * 
                        FROM Locks
                        WHERE BoxId = @BoxId COLLATE NOCASE
                    ";
                return _sqLiteRepository.GetManyAsync<Lock>(query, dynamicParams);
            }
            catch (Exception e)
            {
                Logger.Here().Error(e, e.Message);
                throw;
            }
        }

        /// <summary>
        /// Finds the lock with the given hardware number on the controller whose SlaveId matches,
        /// joining Locks to Controllers through ControllerId.
        /// </summary>
        public Task<Lock> GetByHardwareIdAndControllerSlaveId(int hardwareId, int controllerSlaveId)
        {
            try
            {
                var dynamicParams = new DynamicParameters();
                dynamicParams.Add("@HardwareId", hardwareId);
                dynamicParams.Add("@SlaveId", controllerSlaveId);
                // The filter on C.SlaveId discards joined rows that have no controller, since
                // their SlaveId is NULL. A lock with a NULL ControllerId therefore never matches,
                // despite the LEFT JOIN.
                var query = @"
                        SELECT L.* 
                        FROM Locks as L
                        LEFT JOIN Controllers AS C ON L.ControllerId = C.Id
                        WHERE L.HardwareId = @HardwareId AND C.SlaveId = @SlaveId
                    ";
                return _sqLiteRepository.GetOneAsync<Lock>(query, dynamicParams);
            }
            catch (Exception e)
            {
                Logger.Here().Error(e, e.Message);
                throw;
            }
        }

        /// <summary>
        /// Returns all locks attached to one controller, matching the id text case-insensitively.
        /// </summary>
        public Task<IEnumerable<Lock>> GetByControllerId(Guid controllerId)
        {
            try
            {
                var dynamicParams = new DynamicParameters();
                dynamicParams.Add("@ControllerId", controllerId.ToString());
                var query = @"
                        SELECT * 
                        FROM Locks
                        WHERE ControllerId = @ControllerId COLLATE NOCASE
                    ";
                return _sqLiteRepository.GetManyAsync<Lock>(query, dynamicParams);
            }
            catch (Exception e)
            {
                Logger.Here().Error(e, e.Message);
                throw;
            }
        }

        /// <summary>
        /// Unassigned locks are those with a NULL BoxId. They come from an empty BoxId passed at
        /// insert or update, or from ClearLocksForBox and RemoveAllFromStack.
        /// </summary>
        public Task<IEnumerable<Lock>> GetAllNotUsedAsync()
        {
            try
            {
                var query = @"
                        SELECT * FROM Locks WHERE BoxId IS NULL
                    ";
                return _sqLiteRepository.GetManyAsync<Lock>(query);
            }
            catch (Exception e)
            {
                Logger.Here().Error(e, e.Message);
                throw;
            }
        }

        /// <summary>
        /// Detaches every lock from the given box by setting BoxId to NULL; the lock rows
        /// themselves stay.
        /// </summary>
        public Task<bool> ClearLocksForBox(Guid boxId)
        {
            try
            {
                var dynamicParams = new DynamicParameters();
                dynamicParams.Add("@BoxId", boxId.ToString());
                var query = @"
                        UPDATE Locks 
                        SET BoxId = NULL
                        Where BoxId = @BoxId COLLATE NOCASE
                    ";
                return _sqLiteRepository.ExecuteNonQueryBoolAsync(query, dynamicParams);
            }
            catch (Exception e)
            {
                Logger.Here().Error(e, e.Message);
                throw;
            }
        }

        /// <summary>
        /// Assigns one lock to a box, overwriting any previous BoxId. The box id is written as
        /// given and is not checked against the Boxes table here.
        /// </summary>
        public Task<bool> AddBoxToLock(Guid lockId, Guid boxId)
        {
            try
            {
                var dynamicParams = new DynamicParameters();
                dynamicParams.Add("@Id", lockId.ToString());
                dynamicParams.Add("@BoxId", boxId.ToString());
                var query = @"
                        UPDATE Locks 
                        SET BoxId = @BoxId
                        Where Id = @Id COLLATE NOCASE
                    ";
                return _sqLiteRepository.ExecuteNonQueryBoolAsync(query, dynamicParams);
            }
            catch (Exception e)
            {
                Logger.Here().Error(e, e.Message);
                throw;
            }
        }

        public Task<bool> RemoveAllFromStack(Guid stackId)
        {
            try
            {
                var dynamicParams = new DynamicParameters();
                dynamicParams.Add("@StackId", stackId.ToString());
                // The subquery collects the ids of every box in the stack. Each lock whose BoxId
                // matches one of them, ignoring case, is detached, and the locks and boxes
                // themselves stay in place.
                var query = @"
                        UPDATE Locks 
                        SET BoxId = NULL 
                        WHERE BoxId COLLATE NOCASE IN (SELECT b.Id FROM Boxes b WHERE b.StackId = @StackId COLLATE NOCASE)
                    ";
                return _sqLiteRepository.ExecuteNonQueryBoolAsync(query, dynamicParams);
            }
            catch (Exception e)
            {
                Logger.Here().Error(e, e.Message);
                throw;
            }
        }

        /// <summary>
        /// Changes a lock's primary key from oldId to newId, matching the old id text exactly;
        /// ControllerId, HardwareId, BoxId and Disable are left as they were.
        /// </summary>
        public Task<bool> UpdateIdAsync(Guid oldId, Guid newId)
        {
            try
            {
                var dynamicParams = new DynamicParameters();
                dynamicParams.Add("@OldId", oldId.ToString());
                dynamicParams.Add("@NewId", newId.ToString());
                var query = @"
                        UPDATE Locks 
                        SET Id = @NewId
                        Where Id = @OldId
                    ";
                return _sqLiteRepository.ExecuteNonQueryBoolAsync(query, dynamicParams);
            }
            catch (Exception e)
            {
                Logger.Here().Error(e, e.Message);
                throw;
            }
        }
    }
}
