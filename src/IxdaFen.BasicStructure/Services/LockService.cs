/*
 * Coordinates stored lock and controller records with the serial lock hardware and the shared
 * status listener. Opening a lock loads the lock and its controller, pauses StatusListener, sends
 * open commands and polls the lock state until it reports open, then restarts the listener.
 * LockStatusListenerStart rebuilds the listener's controller set: it probes each controller that
 * owns locks, registers working ones for status polling, and adds FreshBox-type controllers to the
 * temperature listener. GetAllWithStatuses later reads the per-lock open states that listener
 * collects. The query methods join each lock with its controller into a LockExt; Open and
 * OpenAsync log and rethrow exceptions, while the other methods log them and return null or false.
 */
using IxdaFen.BasicStructure.DataAccess.Controller;
using Serilog;
using System;
using IxdaFen.BasicStructure.Entities;
using IxdaFen.BasicStructure.Enums;
using IxdaFen.BasicStructure.Helpers;
using IxdaFen.BasicStructure.Interfaces;
using Mint.Hardware.Locks;
using Mint.Hardware.Locks.Helpers;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Mint.Hardware.Locks.FreshBox;
using Convert = System.Convert;
using Controller = IxdaFen.BasicStructure.Entities.Controller;
using Mint.Hardware.Devices.Entities;

namespace IxdaFen.BasicStructure.Services
{
    /// <summary>
    /// Holds no lock state of its own; every call reads the data controllers again, and hardware
    /// state lives in the StatusListener and FreshBoxTemperatureListener singletons.
    /// </summary>
    public class LockService : ILockService
    {
        #region Fields

        /// <summary>
        /// Source of controller records: port, slave id, firmware, protocol and the persisted
        /// IsWorking flag.
        /// </summary>
        private readonly ControllersDataController _controllersDataController;
        private readonly LocksDataController _locksDataController;
        #endregion

        #region Constructor

        public LockService(
            LocksDataController locksDataController,
            ControllersDataController controllersDataController)
        {
            _locksDataController = locksDataController;
            _controllersDataController = controllersDataController;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Builds a new logger on each access, tagged with this class as its source context.
        /// </summary>
        private static ILogger Logger => Log.Logger.ForContext<LockService>();
        /// <summary>
        /// Invoked with the controller Id when LockStatusListenerStart probes a controller and gets
        /// no answer; when no handler is set, only an information message is logged.
        /// </summary>
        public virtual System.Action<System.Guid> OnControllerNotWorks { get; set; }

        public virtual System.Action<System.Guid> OnControllerWorks { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Returns false when no lock has this id; otherwise the result is whatever OpenAsync
        /// reports.
        /// </summary>
        public virtual async Task<bool> Open(System.Guid lockId, int numberAttempts = 3)
        {
            try
            {
                var currentLock = await _locksDataController.GetByIdAsync(lockId);
                if (currentLock == null)
                    return false;

                var res = await OpenAsync(currentLock, numberAttempts);

                return res;
            }
            catch (Exception ex)
            {
                Logger.Here().Error(ex, ex.Message);
                throw;
            }
        }

        /// <summary>
        /// The loop is a do-while, so at least one open command is sent even when numberAttempts is
        /// zero or negative. With the default of 3, a lock that never reports open gets three
        /// commands and takes about 3 s of delays (two 500 ms waits per try) before false is
        /// returned.
        /// </summary>
        public virtual async Task<bool> OpenAsync(Lock lockItem, int numberAttempts = 3)
        {
            try
            {
                // The listener is stopped before any check, and the finally block starts it again,
                // so every exit resumes polling: an early false return, success or an exception.
                // Even a null lock causes one stop/start cycle.
                StatusListener.Instance.StopListener();

                if (lockItem == null)
                    return false;
                var controller = await _controllersDataController.GetById(lockItem.ControllerId);
                if (controller == null)
                    return false;

                // A missing firmware version is treated as 2. This only changes the in-memory
                // record, and the same default is applied again in LockStatusListenerStart.
                if (controller.FirmwareVersion <= 0)
                    controller.FirmwareVersion = 2;

                // The communicator is chosen from the controller's port, slave id, firmware
                // version and protocol; null means none could be built, and the open fails without
                // retrying.
                var locksCommunicator = Communicator.GetLocksCommunicator(controller.PortName, controller.SlaveId, controller.FirmwareVersion, controller.CommunicationProtocol);
                if (locksCommunicator == null)
                {
                    Logger.Here().Information("BasicStructure LockService OpenAsync locksCommunicator == null");
                    return false;
                }

                do
                {
                    // The command result is only logged; success is decided by the IsLockOpened
                    // check below.
                    var res = locksCommunicator.OpenLock(lockItem.HardwareId);

                    // Gives the mechanism time to move before its state is read.
                    await Task.Delay(500);

                    Logger.Here().Information($"LockService OpenAsync Result OpenLock = {res}");

                    var resOpened = locksCommunicator.IsLockOpened(lockItem.HardwareId);
                    if (resOpened)
                    {
                        Logger.Here().Information("LockService OpenAsync IsLockOpened true");
                        return true;
                    }

                    // Counts one failed try and waits again before the next command, so
                    // consecutive commands are at least 1 s apart.
                    numberAttempts--;
                    
                    await Task.Delay(500);
                } while (numberAttempts > 0);

                return false;
            }
            catch (Exception ex)
            {
                Logger.Here().Error(ex, ex.Message);
                throw;
            }
            finally
            {
                StatusListener.Instance.StartListener();
            }
        }


        /// <summary>
        /// Null means the read failed; an empty sequence means there are no locks.
        /// </summary>
        public virtual async Task<IEnumerable<Lock>> GetLockList()
        {
            try
            {
                var result = await _locksDataController.GetAllAsync();
                return result;
            }
            catch (Exception ex)
            {
                Logger.Here().Error(ex, ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Looks up each lock's controller with a separate query. A lock whose controller is not
        /// found is still returned, with Controller left null.
        /// </summary>
        public virtual async Task<IEnumerable<LockExt>> GetNotUsedLockList()
        {
            try
            {
                var lockListRes = await _locksDataController.GetAllNotUsedAsync();
                var lockList = new List<LockExt>();
                foreach (var lockItem in lockListRes)
                {
                    var controllerRes = await _controllersDataController.GetById(lockItem.ControllerId);
                    var lockExt = new LockExt
                    {
                        Id = lockItem.Id,
                        BoxId = lockItem.BoxId,
                        Disable = lockItem.Disable,
                        HardwareId = lockItem.HardwareId,
                        Controller = controllerRes,
                        ControllerId = lockItem.ControllerId
                    };
                    lockList.Add(lockExt);
                }
                return lockList;
            }
            catch (Exception ex)
            {
                Logger.Here().Error(ex, ex.Message);
                return null;
            }
        }

        /// <summary>
        /// For each item, the controller is upserted first when one is attached, then the lock,
        /// both copied field by field into new entities. An exception ends the loop and returns
        /// false; items processed before it were already submitted.
        /// </summary>
        public virtual async Task<bool> SaveNotUsedLocks(IEnumerable<LockExt> unusedLocks)
        {
            try
            {
                foreach (var itemLock in unusedLocks)
                {
                    if (itemLock.Controller != null)
                    {
                        await _controllersDataController.InsertOrUpdateAsync(new Controller
                        {
                            Id = itemLock.Controller.Id,
                            BoundRate = itemLock.Controller.BoundRate,
                            FirmwareVersion = itemLock.Controller.FirmwareVersion,
                            PortName = itemLock.Controller.PortName,
                            SlaveId = itemLock.Controller.SlaveId,
                            HardwareVersion = itemLock.Controller.HardwareVersion,
                            SerialNumber = itemLock.Controller.SerialNumber,
                            SoftwareVersion = itemLock.Controller.SoftwareVersion,
                            IsWorking = itemLock.Controller.IsWorking,
                            CommunicationProtocol = itemLock.Controller.CommunicationProtocol
                        });
                    }

                    await _locksDataController.InsertOrUpdateAsync(new Lock
                    {
                        Id = itemLock.Id,
                        Disable = itemLock.Disable,
                        BoxId = itemLock.BoxId,
                        ControllerId = itemLock.ControllerId,
                        HardwareId = itemLock.HardwareId
                    });
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.Here().Error(ex, ex.Message);
                return false;
            }
        }


        /// <summary>
        /// Stops and clears the listener so the set of polled controllers is rebuilt from scratch.
        /// The listener stays stopped until every controller has been handled and is restarted only
        /// at the end.
        /// </summary>
        public virtual async Task<bool> LockStatusListenerStart()
        {
            try
            {
                Logger
                    .Here()
                    .Information("BasicStructure LockService LockStatusListenerStart: start");
                StatusListener.Instance.StopListener();
                StatusListener.Instance.ClearListeningControllers();

                // Uses the same lock-plus-controller join as GetNotUsedLockList, but over all
                // locks. Only ControllerId is used for the grouping below.
                var lockListRes = await _locksDataController.GetAllAsync();

                var lockList = new List<LockExt>();
                foreach (var lockItem in lockListRes)
                {
                    var controllerRes = await _controllersDataController.GetById(lockItem.ControllerId);
                    var lockExt = new LockExt
                    {
                        Id = lockItem.Id,
                        BoxId = lockItem.BoxId,
                        Disable = lockItem.Disable,
                        HardwareId = lockItem.HardwareId,
                        Controller = controllerRes,
                        ControllerId = lockItem.ControllerId
                    };
                    lockList.Add(lockExt);
                }

                var controllerList = await _controllersDataController.GetAllAsync();

                var isFreshBox = false;
                foreach (var controller in controllerList)
                {
                    if (controller.FirmwareVersion <= 0)
                        controller.FirmwareVersion = 2;

                    // The filter runs lazily, so it is evaluated again each time it is counted or
                    // handed to a listener. A controller with no locks is skipped: it is not
                    // probed and no callback fires.
                    var locks = lockList
                        .Where(l => l.ControllerId == controller.Id);

                    if (locks == null || locks.Count() <= 0)
                        continue;

                    var locksCommunicator = Communicator.GetLocksCommunicator(controller.PortName,
                        controller.SlaveId, controller.FirmwareVersion, controller.CommunicationProtocol);

                    // A missing communicator is only logged. The probe below then gets false from
                    // every ?. call, so the controller ends up marked as not working.
                    if (locksCommunicator == null)
                        Logger
                            .Here()
                            .Information("BasicStructure LockService LockStatusListenerStart LocksCommunicator = null");

                    // A controller already stored as not working is not probed again here, is not
                    // registered for listening and gets no callback, until its stored flag
                    // changes.
                    if (!controller.IsWorking)
                        Logger.Here().Warning($"Controller Id:{controller.Id} SlaveId:{controller.SlaveId} is not working");
                    else
                    {
                        // Five reads run without stopping early, and any single success marks the
                        // controller as working. For example, fail, fail, ok, fail, fail gives
                        // IsWorking = true.
                        controller.IsWorking = false;
                        for (int i = 0; i < 5; i++)
                        {
                            if (locksCommunicator?.ReadSlaveId() ?? false)
                                controller.IsWorking = true;
                        }

                        var logMessage = $"BasicStructure LockService LockStatusListenerStart. Controller data: \r\n " +
                                         $"IsWorking = {controller.IsWorking},\r\n " +
                                         $"Port = {controller.PortName},\r\n " +
                                         $"SlaveId = {controller.SlaveId},\r\n " +
                                         $"FirmwareVersion = {controller.FirmwareVersion},\r\n " +
                                         $"HardwareVersion = {controller.HardwareVersion},\r\n " +
                                         $"SerialNumber = {controller.SerialNumber}. \r\n";

                        if (controller.IsWorking)
                        {
                            Logger.Here().Information(logMessage);

                            // Registers the port, slave id, firmware and protocol together with
                            // this controller's locks, so their open states can later be read by
                            // port and slave id.
                            StatusListener.Instance.AddControllerToListening(
                                controller.PortName,
                                controller.SlaveId,
                                controller.FirmwareVersion,
                                controller.CommunicationProtocol,
                                locks);

                            if (OnControllerWorks == null)
                                Logger
                                    .Here()
                                    .Information("Warning, OnControllerWorks Action is null");

                            OnControllerWorks?.Invoke(controller.Id);
                        }
                        else
                        {
                            Logger.Here().Warning(logMessage);

                            // Saving false here means the next LockStatusListenerStart skips this
                            // controller at the IsWorking check above.
                            _controllersDataController.SetIsWorkingStatusById(controller.Id, controller.IsWorking);

                            if (OnControllerNotWorks == null)
                                Logger
                                    .Here()
                                    .Information("OnControllerNotWorks is null");

                            OnControllerNotWorks?.Invoke(controller.Id);
                        }
                        // The firmware version number is cast directly to DeviceType to decide the
                        // device kind. This block runs for every probed controller, including one
                        // whose probe just failed.
                        var infoModel = new InfoModel()
                        {
                            Type = (DeviceType)controller.FirmwareVersion
                        };
                        if (DeviceTypeHelper.IsFreshBox(infoModel))
                        {
                            FreshBoxTemperatureListener.Instance.AddControllerToListening(
                                controller.PortName,
                                controller.SlaveId,
                                infoModel.Type,
                                locks);
                            isFreshBox = true;

                        }
                    }
                }

                // Polling starts only after all registrations. The temperature listener is
                // started, with a 1-second delay, only when at least one FreshBox controller was
                // added.
                StatusListener.Instance.StartListener();

                if (isFreshBox)
                {
                    FreshBoxTemperatureListener.Instance.DelaySeconds = 1;
                    FreshBoxTemperatureListener.Instance.StartListener();
                }
                

                return true;
            }
            catch (Exception ex)
            {
                Logger.Here().Error(ex, ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Returns null when no controller has this slave id or when the lock query returns null.
        /// Otherwise it builds a materialized list whose items all share the same controller
        /// object.
        /// </summary>
        public virtual async Task<IEnumerable<LockExt>> GetLocksBySlaveId(int slaveId)
        {
            try
            {
                var controllerRes = await _controllersDataController.GetBySlaveIdAsync(slaveId);
                if (controllerRes == null)
                    return null;

                var lockListRes = await _locksDataController.GetByControllerId(controllerRes.Id);

                return lockListRes?.Select(lockItem => new LockExt
                {
                    Id = lockItem.Id,
                    BoxId = lockItem.BoxId,
                    Disable = lockItem.Disable,
                    HardwareId = lockItem.HardwareId,
                    Controller = controllerRes,
                    ControllerId = lockItem.ControllerId
                }).ToList();
            }
            catch (Exception ex)
            {
                Logger.Here().Error(ex, ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Unlike GetNotUsedLockList, a lock whose controller is missing yields null instead of a
        /// LockExt with a null Controller.
        /// </summary>
        public virtual async Task<LockExt> GetLockById(System.Guid lockId)
        {
            try
            {
                var lockItem = await _locksDataController.GetByIdAsync(lockId);
                if (lockItem == null)
                    return null;
                var controller = await _controllersDataController.GetById(lockItem.ControllerId);
                if (controller == null)
                    return null;
                var lockExt = new LockExt
                {
                    Id = lockItem.Id,
                    BoxId = lockItem.BoxId,
                    Disable = lockItem.Disable,
                    HardwareId = lockItem.HardwareId,
                    Controller = controller,
                    ControllerId = lockItem.ControllerId
                };
                return lockExt;
            }
            catch (Exception ex)
            {
                Logger.Here().Error(ex, ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Loads locks and controllers once and matches them in memory. If either read returns
        /// null, the whole result is null.
        /// </summary>
        public virtual async Task<IEnumerable<LockExt>> GetAllWithStatuses()
        {
            try
            {
                var locksRes = await _locksDataController.GetAllAsync();
                var controllerList = await _controllersDataController.GetAllAsync();

                if (locksRes == null || controllerList == null)
                    return null;

                var locks = new List<LockExt>();
                foreach (var item in locksRes)
                {
                    // FirstOrDefault leaves Controller null when no controller matches. The next
                    // line then throws, and the catch returns null for the whole list.
                    var lockItem = new LockExt(item)
                    {
                        Controller = controllerList.FirstOrDefault(c => c.Id == item.ControllerId)
                    };

                    // Statuses are keyed by port and slave id as a byte. A slave id outside 0–255
                    // makes Convert.ToByte throw, which also ends in a null result.
                    var locksStatuses = StatusListener.Instance.GetControllerLocksStatus(lockItem.Controller.PortName, Convert.ToByte(lockItem.Controller.SlaveId));
                    if (locksStatuses != null && locksStatuses.Any())
                    {
                        // HardwareId is 1-based, so HardwareId 3 with eight statuses reads index
                        // 2. When fewer statuses exist than the HardwareId, IsLockOpen keeps the
                        // value the LockExt copy constructor gave it.
                        if (locksStatuses.Count() >= lockItem.HardwareId)
                        {
                            lockItem.IsLockOpen = locksStatuses[lockItem.HardwareId - 1];
                        }
                    }

                    locks.Add(lockItem);
                }

                return locks;
            }
            catch (Exception ex)
            {
                Logger.Here().Error(ex, ex.Message);
                return null;
            }
        }
        #endregion

    }
}
