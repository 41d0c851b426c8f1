/*
 * Reads and writes rows of the ProximitySensors SQLite table; each row can point to a controller
 * through ControllerId and to a row of Boxes through BoxId. Guids are bound as strings, and an
 * empty Guid for ControllerId or BoxId is stored as NULL. Most comparisons on these ids use
 * COLLATE NOCASE, so stored ids match whatever their letter case. Boxes are assigned by setting
 * BoxId and released by clearing it to NULL, and GetAllNotUsedAsync relies on that NULL to find
 * free sensors. Exceptions are logged and rethrown, but only those raised before the returned task
 * is handed back.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using IxdaFen.BasicStructure.Entities;
using Dapper;
using IxdaFen.BasicStructure.Helpers;
using Serilog;

namespace IxdaFen.BasicStructure.DataAccess.Controller
{
    public class ProximitySensorsDataController
    {
        private readonly ISqLiteRepository _sqLiteRepository;
        /// <summary>
        /// Rebuilt on every access from the global Serilog logger, tagged with this class as source
        /// context.
        /// </summary>
        private static ILogger Logger => Log.Logger.ForContext<ProximitySensorsDataController>();

        public ProximitySensorsDataController(ISqLiteRepository sqLiteRepository)
        {
            _sqLiteRepository = sqLiteRepository;
        }

        public Task<bool> CreateAsync(ProximitySensor model)
        {
            try
            {
                var param = new DynamicParameters();
                param.Add("@Id", model.Id.ToString());
                // Guid.Empty is bound as a database NULL rather than as its string form, so an
                // unattached sensor satisfies IS NULL checks.
                param.Add("@ControllerId", model.ControllerId == Guid.Empty ? null : model.ControllerId.ToString());
                param.Add("@HardwareId", model.HardwareId);
                // BoxId uses the same NULL mapping, so a sensor created without a box is returned
                // by GetAllNotUsedAsync.
                param.Add("@BoxId", model.BoxId == Guid.Empty ? null : model.BoxId.ToString());
                param.Add("@Disable", model.Disable);

                return _sqLiteRepository.ExecuteNonQueryBoolAsync(@"
                        INSERT INTO ProximitySensors 
                            (Id, ControllerId, HardwareId, BoxId, Disable) 
                        VALUES 
                            (@Id, @ControllerId, @HardwareId, @BoxId, @Disable)
                    ", param);
            }
            catch (Exception e)
            {
                Logger.Here().Error(e, e.Message);
                throw;
            }
        }

        /// <summary>
        /// Upsert keyed on Id. On conflict, every other column replaces the stored value, including
        /// a NULL from an empty Guid. An upsert with an empty BoxId therefore detaches the sensor
        /// from its box.
        /// </summary>
        public Task<bool> InsertOrUpdateAsync(ProximitySensor model)
        {
            try
            {
                var param = new DynamicParameters();
                param.Add("@Id", model.Id.ToString());
                param.Add("@ControllerId", model.ControllerId == Guid.Empty ? null : model.ControllerId.ToString());
                param.Add("@HardwareId", model.HardwareId);
                param.Add("@BoxId", model.BoxId == Guid.Empty ? null : model.BoxId.ToString());
                param.Add("@Disable", model.Disable);

                return _sqLiteRepository.ExecuteNonQueryBoolAsync(@"
                          INSERT INTO ProximitySensors 
                              (Id, ControllerId, HardwareId, BoxId, Disable)
                          VALUES 
                              (@Id, @ControllerId, @HardwareId, @BoxId, @Disable)
                          ON CONFLICT(Id) DO UPDATE
                          SET ControllerId = @ControllerId,
                          HardwareId = @HardwareId,
                          BoxId = @BoxId,
                          Disable = @Disable
                          WHERE Id=@Id
                    ", param);
            }
            catch (Exception e)
            {
                Logger.Here().Error(e, e.Message);
                throw;
            }
        }

        public Task<bool> RemoveAll()
        {
            try
            {
                return _sqLiteRepository.ExecuteNonQueryBoolAsync(@"
                        DELETE FROM ProximitySensors
                    ");
            }
            catch (Exception e)
            {
                Logger.Here().Error(e, e.Message);
                throw;
            }
        }

        /// <summary>
        /// Exact match on Id with no NOCASE collation, unlike the BoxId and ControllerId lookups,
        /// so the stored Id must have the letter case that Guid.ToString() produces.
        /// </summary>
        public Task<ProximitySensor> GetByIdAsync(Guid id)
        {
            try
            {
                var param = new DynamicParameters();
                param.Add("@Id", id.ToString());

                return _sqLiteRepository.GetOneAsync<ProximitySensor>(@"
                        SELECT * FROM ProximitySensors WHERE Id = @Id
                    ", param);
            }
            catch (Exception e)
            {
                Logger.Here().Error(e, e.Message);
                throw;
            }
        }

        public Task<IEnumerable<ProximitySensor>> GetAllAsync()
        {
            try
            {
                return _sqLiteRepository.GetManyAsync<ProximitySensor>(@"
                        SELECT * FROM ProximitySensors
                    ");
            }
            catch (Exception e)
            {
                Logger.Here().Error(e, e.Message);
                throw;
            }
        }

        /// <summary>
        /// NOCASE lets the lowercase Guid string match a BoxId stored in any letter case; a single
        /// sensor is returned for the box.
        /// </summary>
        public Task<ProximitySensor> GetByBoxIdAsync(Guid boxId)
        {
            try
            {
                var param = new DynamicParameters();
                param.Add("@BoxId", boxId.ToString());

                return _sqLiteRepository.GetOneAsync<ProximitySensor>(@"
                        SELECT * 
                        FROM ProximitySensors
                        WHERE BoxId = @BoxId COLLATE NOCASE
                    ", param);
            }
            catch (Exception e)
            {
                Logger.Here().Error(e, e.Message);
                throw;
            }
        }

        /// <summary>
        /// Resolves a sensor by its HardwareId within the controller that has the given SlaveId.
        /// The query is written as a LEFT JOIN, but the C.SlaveId test in WHERE drops sensors with
        /// no matching controller, because NULL never equals a value. It therefore behaves like an
        /// inner join, and its ControllerId = Id match is case-sensitive.
        /// </summary>
        public Task<ProximitySensor> GetByHardwareIdAndControllerSlaveId(int hardwareId, int controllerSlaveId)
        {
            try
            {
                var param = new DynamicParameters();
                param.Add("@HardwareId", hardwareId);
                param.Add("@SlaveId", controllerSlaveId);

                return _sqLiteRepository.GetOneAsync<ProximitySensor>(@"
                        SELECT L.* 
                        FROM ProximitySensors as L
                        LEFT JOIN ProximitySensorControllers AS C ON L.ControllerId = C.Id
                        WHERE L.HardwareId = @HardwareId AND C.SlaveId = @SlaveId
                    ", param);
            }
            catch (Exception e)
            {
                Logger.Here().Error(e, e.Message);
                throw;
            }
        }

        /// <summary>
        /// Returns every sensor attached to the controller; NOCASE lets the stored ControllerId
        /// match in any letter case.
        /// </summary>
        public Task<IEnumerable<ProximitySensor>> GetByControllerId(Guid controllerId)
        {
            try
            {


                var param = new DynamicParameters();
                param.Add("@ControllerId", controllerId.ToString());

                return _sqLiteRepository.GetManyAsync<ProximitySensor>(@"
                        SELECT * 
                        FROM ProximitySensors
                        WHERE ControllerId = @ControllerId COLLATE NOCASE
                    ", param);
            }
            catch (Exception e)
            {
                Logger.Here().Error(e, e.Message);
                throw;
            }
        }

        /// <summary>
        /// Free sensors are those whose BoxId is NULL. That value is written by CreateAsync or
        /// InsertOrUpdateAsync for an empty BoxId, and by the methods that clear boxes.
        /// </summary>
        public Task<IEnumerable<ProximitySensor>> GetAllNotUsedAsync()
        {
            try
            {
                return _sqLiteRepository.GetManyAsync<ProximitySensor>(@"
                        SELECT * FROM ProximitySensors WHERE BoxId IS NULL
                    ");
            }
            catch (Exception e)
            {
                Logger.Here().Error(e, e.Message);
                throw;
            }
        }

        /// <summary>
        /// Sets BoxId to NULL on every sensor that points at the box, so all of them, not just one,
        /// become free again.
        /// </summary>
        public Task<bool> ClearLocksForBox(Guid boxId)
        {
            try
            {
                var param = new DynamicParameters();
                param.Add("@BoxId", boxId.ToString());

                return _sqLiteRepository.ExecuteNonQueryBoolAsync(@"
                        UPDATE ProximitySensors 
                        SET BoxId = NULL
                        Where BoxId = @BoxId COLLATE NOCASE
                    ", param);
            }
            catch (Exception e)
            {
                Logger.Here().Error(e, e.Message);
                throw;
            }
        }

        /// <summary>
        /// Assigns the box to the sensor whose Id equals lockId. Other sensors already holding this
        /// BoxId are not cleared here.
        /// </summary>
        public Task<bool> AddBoxToLock(Guid lockId, Guid boxId)
        {
            try
            {
                var param = new DynamicParameters();
                param.Add("@Id", lockId.ToString());
                param.Add("@BoxId", boxId.ToString());

                return _sqLiteRepository.ExecuteNonQueryBoolAsync(@"
                        UPDATE ProximitySensors 
                        SET BoxId = @BoxId
                        Where Id = @Id COLLATE NOCASE
                    ", param);
            }
            catch (Exception e)
            {
                Logger.Here().Error(e, e.Message);
                throw;
            }
        }

        /// <summary>
        /// Releases the sensors of every box in a stack in one statement. The subquery collects the
        /// Ids of Boxes rows with that StackId, and BoxId is compared to them case-insensitively.
        /// The Boxes rows themselves are left unchanged.
        /// </summary>
        public Task<bool> RemoveAllFromStack(Guid stackId)
        {
            try
            {
                var param = new DynamicParameters();
                param.Add("@StackId", stackId.ToString());

                return _sqLiteRepository.ExecuteNonQueryBoolAsync(@"
                        UPDATE ProximitySensors 
                        SET BoxId = NULL 
                        WHERE BoxId COLLATE NOCASE IN (SELECT b.Id FROM Boxes b WHERE b.StackId = @StackId COLLATE NOCASE)
                    ", param);
            }
            catch (Exception e)
            {
                Logger.Here().Error(e, e.Message);
                throw;
            }
        }
    }
}
