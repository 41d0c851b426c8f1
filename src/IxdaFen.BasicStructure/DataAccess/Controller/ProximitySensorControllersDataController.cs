/*
 * Reads and writes rows of the ProximitySensorControllers SQLite table through an injected
 * repository, binding values with Dapper DynamicParameters. Guid keys and the serial number are
 * passed as strings, and Id lookups compare them exactly, with no case folding. Each method wraps
 * its call in the same log-and-rethrow block. Most methods return the repository task without
 * awaiting it, so that block only sees exceptions raised while building parameters or starting the
 * call. GetMaxSlaveIdAsync awaits its query, so it also logs query failures. No state is kept
 * besides the repository, so the methods need no particular call order.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Dapper;
using IxdaFen.BasicStructure.Entities;
using IxdaFen.BasicStructure.Helpers;
using Serilog;

namespace IxdaFen.BasicStructure.DataAccess.Controller
{
    public class ProximitySensorControllersDataController
    {
        private readonly ISqLiteRepository _sqLiteRepository;
        /// <summary>
        /// Built anew on each access from the global Serilog logger, with this class as source
        /// context, so it uses whatever logger is configured when the error occurs.
        /// </summary>
        private static ILogger Logger => Log.Logger.ForContext<ProximitySensorControllersDataController>();

        public ProximitySensorControllersDataController(ISqLiteRepository sqLiteRepository)
        {
            _sqLiteRepository = sqLiteRepository;
        }

        /// <summary>
        /// Plain INSERT with no conflict clause; InsertOrUpdateAsync is the variant that tolerates
        /// an Id that is already present.
        /// </summary>
        public Task<bool> CreateAsync(ProximitySensorController model)
        {
            try
            {
                var param = new DynamicParameters();
                // Id is stored as Guid.ToString(), the lowercase hyphenated form, which GetById,
                // SetIsWorkingStatusById and the upsert must match exactly.
                param.Add("@Id", model.Id.ToString());
                param.Add("@SlaveId", model.SlaveId);
                param.Add("@PortName", model.PortName);
                param.Add("@BoundRate", model.BoundRate);
                param.Add("@FirmwareVersion", model.FirmwareVersion);
                param.Add("@HardwareVersion", model.HardwareVersion);
                param.Add("@SoftwareVersion", model.SoftwareVersion);
                // SerialNumber is converted to its string form before binding, so the column
                // receives text whatever type the model uses.
                param.Add("@SerialNumber", model.SerialNumber.ToString());
                param.Add("@IsWorking", model.IsWorking);

                return _sqLiteRepository.ExecuteNonQueryBoolAsync(@"
                        INSERT INTO ProximitySensorControllers 
                            (Id, SlaveId, PortName, BoundRate, FirmwareVersion, SoftwareVersion, HardwareVersion, SerialNumber, IsWorking) 
                        VALUES 
                            (@Id, @SlaveId, @PortName, @BoundRate, @FirmwareVersion, @SoftwareVersion, @HardwareVersion, @SerialNumber, @IsWorking)
                    ", param);
            }
            catch (Exception e)
            {
                Logger.Here().Error(e, e.Message);
                throw;
            }
        }

        /// <summary>
        /// Upsert keyed on Id: SQLite's ON CONFLICT(Id) needs a primary key or unique index on Id.
        /// When the row exists, every column except Id is overwritten with the model's values,
        /// including IsWorking.
        /// </summary>
        public Task<bool> InsertOrUpdateAsync(ProximitySensorController model)
        {
            try
            {
                var param = new DynamicParameters();
                param.Add("@Id", model.Id.ToString());
                param.Add("@SlaveId", model.SlaveId);
                param.Add("@PortName", model.PortName);
                param.Add("@BoundRate", model.BoundRate);
                param.Add("@FirmwareVersion", model.FirmwareVersion);
                param.Add("@HardwareVersion", model.HardwareVersion);
                param.Add("@SoftwareVersion", model.SoftwareVersion);
                param.Add("@SerialNumber", model.SerialNumber.ToString());
                param.Add("@IsWorking", model.IsWorking);

                return _sqLiteRepository.ExecuteNonQueryBoolAsync(@"
                        INSERT INTO ProximitySensorControllers 
                            (Id, SlaveId, PortName, BoundRate, FirmwareVersion, SoftwareVersion, HardwareVersion, SerialNumber, IsWorking)
                        VALUES
                            (@Id, @SlaveId, @PortName, @BoundRate, @FirmwareVersion, @SoftwareVersion, @HardwareVersion, @SerialNumber, @IsWorking)
                        ON CONFLICT(Id) DO UPDATE
                        SET SlaveId=@SlaveId,
                        PortName=@PortName, 
                        BoundRate=@BoundRate,
                        FirmwareVersion=@FirmwareVersion,
                        SoftwareVersion=@SoftwareVersion,
                        HardwareVersion=@HardwareVersion,
                        SerialNumber=@SerialNumber,
                        IsWorking=@IsWorking
                        Where Id=@Id
                    ", param);
            }
            catch (Exception e)
            {
                Logger.Here().Error(e, e.Message);
                throw;
            }
        }

        /// <summary>
        /// Changes only IsWorking on the row whose Id equals the Guid string exactly; an Id that
        /// matches no row updates nothing.
        /// </summary>
        public Task<bool> SetIsWorkingStatusById(Guid controllerId, bool isWorking)
        {
            try
            {
                var param = new DynamicParameters();
                param.Add("@Id", controllerId.ToString());
                param.Add("@IsWorking", isWorking);

                return _sqLiteRepository.ExecuteNonQueryBoolAsync(@"
                        UPDATE ProximitySensorControllers 
                        SET IsWorking=@IsWorking
                        WHERE Id=@Id
                    ", param);
            }
            catch (Exception e)
            {
                Logger.Here().Error(e, e.Message);
                throw;
            }
        }

        /// <summary>
        /// Deletes every controller row; the statement has no filter.
        /// </summary>
        public Task<bool> RemoveAll()
        {
            try
            {
                return _sqLiteRepository.ExecuteNonQueryBoolAsync(@"
                        DELETE FROM ProximitySensorControllers
                    ");
            }
            catch (Exception e)
            {
                Logger.Here().Error(e, e.Message);
                throw;
            }
        }
        /// <summary>
        /// Has no WHERE clause, so PortName changes on every row at once, while all other columns
        /// keep their values.
        /// </summary>
        public Task<bool> ChangePortForAllControllers(string comPort)
        {
            try
            {
                var param = new DynamicParameters();
                param.Add("@PortName", comPort);
                return _sqLiteRepository.ExecuteNonQueryBoolAsync(@"
                        UPDATE ProximitySensorControllers SET PortName=@PortName
                    ", param);
            }
            catch (Exception e)
            {
                Logger.Here().Error(e, e.Message);
                throw;
            }
        }

        public Task<System.Collections.Generic.IEnumerable<ProximitySensorController>> GetAllAsync()
        {
            try
            {
                return _sqLiteRepository.GetManyAsync<ProximitySensorController>(@"
                        SELECT * FROM ProximitySensorControllers
                    ");
            }
            catch (Exception e)
            {
                Logger.Here().Error(e, e.Message);
                throw;
            }
        }

        /// <summary>
        /// Looks up by the integer SlaveId rather than by the Guid key.
        /// </summary>
        public Task<ProximitySensorController> GetBySlaveIdAsync(int slaveId)
        {
            try
            {
                var param = new DynamicParameters();
                param.Add("@SlaveId", slaveId);

                return _sqLiteRepository.GetOneAsync<ProximitySensorController>(@"
                        SELECT * FROM ProximitySensorControllers WHERE SlaveId = @SlaveId
                    ", param);
            }
            catch (Exception e)
            {
                Logger.Here().Error(e, e.Message);
                throw;
            }
        }

        public Task<ProximitySensorController> GetById(Guid id)
        {
            try
            {
                var param = new DynamicParameters();
                param.Add("@Id", id.ToString());

                return _sqLiteRepository.GetOneAsync<ProximitySensorController>(@"
                        SELECT * FROM ProximitySensorControllers WHERE Id = @Id
                    ", param);
            }
            catch (Exception e)
            {
                Logger.Here().Error(e, e.Message);
                throw;
            }
        }

        /// <summary>
        /// Finds the highest SlaveId in memory after reading every row. For example, rows with
        /// SlaveId 3, 7 and 5 give 7.
        /// </summary>
        public async Task<int> GetMaxSlaveIdAsync()
        {
            try
            {
                var res = await _sqLiteRepository.GetManyAsync<ProximitySensorController>(@"
                        SELECT * FROM ProximitySensorControllers
                    ");
                // A null or empty result yields 0, so Max is never called on an empty sequence,
                // which would throw.
                if (res == null || !res.Any()) return 0;

                var maxSlaveId = res.Max(x => x.SlaveId);
                return maxSlaveId;
            }
            catch (Exception ex)
            {
                Logger.Here().Error(ex, ex.Message);
                throw;
            }
        }
    }
}
