/*
 * Stores and reads Controller entities in a SQLite Controllers table through an injected
 * repository, passing named parameters with Dapper's DynamicParameters. Each method builds its
 * parameters, hands one SQL statement to the repository and returns the repository's task. Guid
 * ids are written and matched as Guid.ToString() text, so rows written here are found by the
 * lookups here. Caught exceptions are logged with Serilog and rethrown. The only state is the
 * repository reference, so calls need no set order, though UpdateIdAsync changes the key that the
 * other id-based calls look up.
 */
using Dapper;
using IxdaFen.BasicStructure.Entities;
using IxdaFen.BasicStructure.Helpers;
using Serilog;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace IxdaFen.BasicStructure.DataAccess.Controller
{
    public class ControllersDataController
    {

        private readonly ISqLiteRepository _sqLiteRepository;
        /// <summary>
        /// Each access builds a logger tagged with this class as its source context, so log entries
        /// show which data controller failed.
        /// </summary>
        private static ILogger Logger => Log.Logger.ForContext<ControllersDataController>();

        public ControllersDataController(ISqLiteRepository sqLiteRepository)
        {
            _sqLiteRepository = sqLiteRepository;
        }

        public Task<bool> CreateAsync(Entities.Controller model)
        {
            // The method returns the repository's task without awaiting it, so this catch sees
            // only exceptions raised while building arguments or starting the call; a failure
            // inside the task reaches whoever awaits it.
            try
            {
                var args = new DynamicParameters();
                // The Guid is stored as text, and lookups such as GetById convert their argument
                // the same way so the strings match.
                args.Add("@Id", model.Id.ToString());
                args.Add("@SlaveId", model.SlaveId);
                args.Add("@PortName", model.PortName);
                args.Add("@BoundRate", model.BoundRate);
                args.Add("@FirmwareVersion", model.FirmwareVersion);
                args.Add("@HardwareVersion", model.HardwareVersion);
                args.Add("@SoftwareVersion", model.SoftwareVersion);
                args.Add("@SerialNumber", model.SerialNumber.ToString());
                args.Add("@IsWorking", model.IsWorking);
                args.Add("@CommunicationProtocol", model.CommunicationProtocol);
                // A plain insert, so if Id carries a unique constraint a row with an existing Id
                // makes the statement fail; InsertOrUpdateAsync overwrites instead.
                return _sqLiteRepository.ExecuteNonQueryBoolAsync(@"
                        INSERT INTO Controllers (Id, SlaveId, PortName, BoundRate, FirmwareVersion, SoftwareVersion, HardwareVersion, SerialNumber, IsWorking, CommunicationProtocol) 
                        VALUES (@Id, @SlaveId, @PortName, @BoundRate, @FirmwareVersion, @SoftwareVersion, @HardwareVersion, @SerialNumber, @IsWorking, @CommunicationProtocol)
                    ", args);
            }
            catch (Exception ex)
            {
                Logger.Here().Error(ex, ex.Message);
                throw;
            }
        }

        public Task<bool> InsertOrUpdateAsync(Entities.Controller model)
        {
            try
            {
                var args = new DynamicParameters();
                args.Add("@Id", model.Id.ToString());
                args.Add("@SlaveId", model.SlaveId);
                args.Add("@PortName", model.PortName);
                args.Add("@BoundRate", model.BoundRate);
                args.Add("@FirmwareVersion", model.FirmwareVersion);
                args.Add("@HardwareVersion", model.HardwareVersion);
                args.Add("@SoftwareVersion", model.SoftwareVersion);
                args.Add("@SerialNumber", model.SerialNumber.ToString());
                args.Add("@IsWorking", model.IsWorking);
                args.Add("@CommunicationProtocol", model.CommunicationProtocol);
                // SQLite's ON CONFLICT(Id) upsert works only when Id has a unique or primary key
                // constraint; on a clash every non-key column is replaced from the model, and
                // otherwise a new row is inserted.
                return _sqLiteRepository.ExecuteNonQueryBoolAsync(@"
                        INSERT INTO Controllers (Id, SlaveId, PortName, BoundRate, FirmwareVersion, SoftwareVersion, HardwareVersion, SerialNumber, IsWorking, CommunicationProtocol)
                        VALUES(@Id, @SlaveId, @PortName, @BoundRate, @FirmwareVersion, @SoftwareVersion, @HardwareVersion, @SerialNumber, @IsWorking, @CommunicationProtocol)
                        ON CONFLICT(Id) DO UPDATE
                        SET SlaveId=@SlaveId,
                        PortName=@PortName, 
                        BoundRate=@BoundRate,
                        FirmwareVersion=@FirmwareVersion,
                        SoftwareVersion=@SoftwareVersion,
                        HardwareVersion=@HardwareVersion,
                        SerialNumber=@SerialNumber,
                        IsWorking=@IsWorking,
                        CommunicationProtocol=@CommunicationProtocol
                        Where Id=@Id
                    ", args);
            }
            catch (Exception ex)
            {
                Logger.Here().Error(ex, ex.Message);
                throw;
            }
        }

        public Task<bool> SetIsWorkingStatusById(Guid controllerId, bool isWorking)
        {
            try
            {
                var args = new DynamicParameters();
                args.Add("@Id", controllerId.ToString());
                args.Add("@IsWorking", isWorking);
                // When no row has this Id, the table is left unchanged.
                return _sqLiteRepository.ExecuteNonQueryBoolAsync(@"
                        UPDATE Controllers 
                        SET IsWorking=@IsWorking
                        WHERE Id=@Id
                    ", args);
            }
            catch (Exception ex)
            {
                Logger.Here().Error(ex, ex.Message);
                throw;
            }
        }

        public Task<bool> RemoveAll()
        {
            try
            {
               // With no WHERE clause, every controller row is deleted.
               return _sqLiteRepository.ExecuteNonQueryBoolAsync(@"
                        DELETE FROM Controllers
                    ");
            }
            catch (Exception ex)
            {
                Logger.Here().Error(ex, ex.Message);
                throw;
            }
        }


        public Task<bool> ChangePortForAllControllers(string comPort)
        {
            try
            {
                var args = new DynamicParameters();
                args.Add("@PortName", comPort);
                // With no WHERE clause, every controller row gets the same port name, whatever it
                // held before.
                return _sqLiteRepository.ExecuteNonQueryBoolAsync(@"
                        UPDATE Controllers SET PortName=@PortName
                    ", args);
            }
            catch (Exception ex)
            {
                Logger.Here().Error(ex, ex.Message);
                throw;
            }
        }

        public Task<System.Collections.Generic.IEnumerable<Entities.Controller>> GetAllAsync()
        {
            try
            {
                return _sqLiteRepository.GetManyAsync<Entities.Controller>(@"
                        SELECT * FROM Controllers
                    ");
            }
            catch (Exception ex)
            {
                Logger.Here().Error(ex, ex.Message);
                throw;
            }
        }

        /// <summary>
        /// When several rows share a SlaveId, which one the repository returns depends on
        /// GetOneAsync, because the query does not order its results.
        /// </summary>
        public Task<Entities.Controller> GetBySlaveIdAsync(int slaveId)
        {
            try
            {
                var args = new DynamicParameters();
                args.Add("@SlaveId", slaveId);
                return _sqLiteRepository.GetOneAsync<Entities.Controller>(@"
                        SELECT * FROM Controllers WHERE SlaveId = @SlaveId
                    ", args);
            }
            catch (Exception ex)
            {
                Logger.Here().Error(ex, ex.Message);
                throw;
            }
        }
        public Task<Entities.Controller> GetById(Guid id)
        {
            try
            {
                var args = new DynamicParameters();
                args.Add("@Id", id.ToString());
                return _sqLiteRepository.GetOneAsync<Entities.Controller>(@"
                        SELECT * FROM Controllers WHERE Id = @Id
                    ", args);
            }
            catch (Exception ex)
            {
                Logger.Here().Error(ex, ex.Message);
                throw;
            }
        }

        public async Task<int> GetMaxSlaveIdAsync()
        {
            try
            {
                // Every row is loaded and the maximum is found in memory; because this method
                // awaits, the catch also sees query failures.
                var res = await _sqLiteRepository.GetManyAsync<Entities.Controller>(@"
                        SELECT * FROM Controllers
                    ");
                // An empty or null result gives 0, so a caller adding 1 starts from slave id 1.
                if (res == null || !res.Any())
                    return 0;
                // For example, rows with SlaveId 3, 7 and 5 return 7.
                var maxSlaveId = res.Max(x => x.SlaveId);
                return maxSlaveId;
            }
            catch (Exception ex)
            {
                Logger.Here().Error(ex, ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Rows are matched by the text form of oldId, the same form CreateAsync and
        /// InsertOrUpdateAsync write, so later GetById calls must pass newId.
        /// </summary>
        public Task<bool> UpdateIdAsync(Guid oldId, Guid newId)
        {
            try
            {
                var args = new DynamicParameters();
                args.Add("@OldId", oldId.ToString());
                args.Add("@NewId", newId.ToString());
                return _sqLiteRepository.ExecuteNonQueryBoolAsync(@"
                        UPDATE Controllers 
                        SET Id = @NewId
                        Where Id = @OldId
                    ", args);
            }
            catch (Exception ex)
            {
                Logger.Here().Error(ex, ex.Message);
                throw;
            }
        }
    }
}
