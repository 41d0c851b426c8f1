/*
 * Keeps box records in step with their lock links, light records and hardware, working through the
 * boxes, locks, controllers and box-light data controllers. Create and Update clear IsMaster on
 * every stored box flagged master before saving an incoming master box, then write the box's lock
 * links. Read methods build a Box from its stored record and its locks, with live open states
 * taken from the StatusListener singleton; GetById also attaches proximity sensor data. Commands
 * open each lock of a box in turn, set disable flags for a box, its locks or a stack, and send a
 * desired temperature to the controller of the box's first lock. Failures are logged; some methods
 * rethrow, while SetBoxDisable, SetBoxAndLocksDisable, SetDesireTemperature, SetEnabledAllBoxes
 * and SetDisabledBoxesInStack return false instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IxdaFen.BasicStructure.DataAccess.Controller;
using IxdaFen.BasicStructure.Entities;
using IxdaFen.BasicStructure.Enums;
using IxdaFen.BasicStructure.Helpers;
using IxdaFen.BasicStructure.Interfaces;
using Mint.Hardware.Locks;
using Mint.Hardware.Locks.FreshBox;
using Serilog;
// ReSharper disable InconsistentlySynchronizedField
// ReSharper disable once RedundantAssignment

namespace IxdaFen.BasicStructure.Services
{
    /// <summary>
    /// Box service
    /// </summary>
    public class BoxService : IBoxService
    {
        private readonly BoxesDataController _boxesDataController;
        private readonly LocksDataController _locksDataController;
        /// <summary>
        /// Used only by BoxOpen, which performs the hardware open of each lock through it.
        /// </summary>
        private readonly ILockService _lockService;
        private readonly ControllersDataController _controllersDataController;
        /// <summary>
        /// Holds one light record per box: Create adds it after the box row, and Delete removes it
        /// before the box row.
        /// </summary>
        private readonly BoxLightDataController _boxLightDataController;
        /// <summary>
        /// Supplies the proximity sensor data with statuses, which only GetById attaches to the
        /// returned Box.
        /// </summary>
        private readonly IProximitySensorService _proximitySensorService;
        /// <summary>
        /// Evaluated on every access, so each log call uses whatever Log.Logger is configured at
        /// that moment, tagged with this class as source context.
        /// </summary>
        private static ILogger Logger => Log.Logger.ForContext<BoxService>();
        /// <summary>
        /// Event thrown if lock open from current box
        /// </summary>
        public virtual Action<Guid, Guid, bool> OnLockOpen { get; set; }
        /// <summary>
        /// Constructor for Js needs
        /// </summary>
        public BoxService(ILockService lockService,
            BoxesDataController boxesDataController,
            LocksDataController locksDataController,
            ControllersDataController controllersDataController,
            BoxLightDataController boxLightDataController,
            IProximitySensorService proximitySensorService)
        {
            _lockService = lockService;
            _boxesDataController = boxesDataController;
            _locksDataController = locksDataController;
            _controllersDataController = controllersDataController;
            _boxLightDataController = boxLightDataController;
            _proximitySensorService = proximitySensorService;
        }
        /// <summary>
        /// Create new box in db
        /// </summary>
        /// <param name="newBox">new box data</param>
        /// <returns>true if success</returns>
        public virtual async Task<bool> Create(Box newBox)
        {
            // A null box is rejected before any store is touched, so no existing box loses its
            // master flag.
            if (newBox == null)
                return false;
            // Each stored box flagged master is cleared and saved one at a time before the new box
            // is written.
            if (newBox.IsMaster)
            {
                var boxList = await _boxesDataController.GetAllAsync().ConfigureAwait(false);
                foreach (var box in boxList)
                {
                    if (box.IsMaster)
                    {
                        box.IsMaster = false;
                        await _boxesDataController.UpdateAsync(box).ConfigureAwait(false);
                    }
                }
            }

            // An empty id is replaced with a new Guid here, because the light record and the lock
            // links below are keyed by newBox.Id.
            if (newBox.Id == Guid.Empty)
                newBox.Id = Guid.NewGuid();
            var res = await _boxesDataController.CreateAsync(newBox).ConfigureAwait(false);
            // The light record is created whatever CreateAsync returned, whereas lock links are
            // added only when it succeeded.
            await _boxLightDataController.CreateAsync(new BoxLightModel(newBox.Id)).ConfigureAwait(false);
            if (res && newBox.Locks != null && newBox.Locks.Count > 0)
            {
                foreach (var lockExt in newBox.Locks)
                {
                    // Only the lock Id is passed, so other fields of the supplied lock objects are
                    // not written here.
                    await _locksDataController.AddBoxToLock(lockExt.Id, newBox.Id).ConfigureAwait(false);
                }
            }
            // The result reflects only the box row insert; the light and lock-link calls do not
            // change it.
            return res;
        }
        /// <summary>
        /// Delete all data by box id
        /// </summary>
        /// <param name="boxId">box id</param>
        /// <returns>true if success</returns>
        public virtual async Task<bool> Delete(Guid boxId)
        {
            try
            {
                // The light record is removed before the box row; an exception from either call is
                // logged with its message and rethrown to the caller.
                await _boxLightDataController.DeleteByBoxIdAsync(boxId).ConfigureAwait(false);
                var res = await _boxesDataController.DeleteAsync(boxId).ConfigureAwait(false);
                return res;
            }
            catch (Exception ex)
            {
                Logger.Here().Error(ex, ex.Message);
                throw;
            }
        }
        /// <summary>
        /// Update box data
        /// </summary>
        /// <param name="box">box data for update</param>
        /// <returns>true if success</returns>
        public virtual async Task<bool> Update(Box box)
        {
            // Same master clearing as Create; the incoming box is among those loaded, so if it is
            // already master its stored row is cleared first and then set again by the update
            // below.
            if (box.IsMaster)
            {
                var boxList = await _boxesDataController.GetAllAsync().ConfigureAwait(false);
                foreach (var _box in boxList)
                {
                    if (_box.IsMaster)
                    {
                        _box.IsMaster = false;
                        await _boxesDataController.UpdateAsync(_box).ConfigureAwait(false);
                    }
                }
            }

            var res = await _boxesDataController.UpdateAsync(box).ConfigureAwait(false);
            // Existing lock links for this box are cleared before relinking, so box.Locks replaces
            // the previous set instead of adding to it.
            var clearRes = await _locksDataController.ClearLocksForBox(box.Id).ConfigureAwait(false);

            var locks = await _locksDataController.GetByBoxIdAsync(box.Id).ConfigureAwait(false);
            // Relinking runs only when no locks are still linked after the clear and box.Locks is
            // non-empty; a null or empty box.Locks leaves the box with no linked locks.
            if (locks.Count() == 0 && box.Locks != null && box.Locks.Count > 0)
            {
                foreach (var _lock in box.Locks)
                {
                    await _locksDataController.AddBoxToLock(_lock.Id, box.Id).ConfigureAwait(false);
                }
            }
            return res;
        }

        /// <summary>
        /// Update box status in db and object
        /// </summary>
        /// <param name="box">box to update</param>
        /// <param name="boxStatus">new status</param>
        /// <returns>true if success</returns>
        public virtual async Task<bool> UpdateStatus(BoxBase box, BoxStatus boxStatus)
        {
            // The status is set on the passed object first, so the caller's instance shows the new
            // status even if the store update returns false.
            box.Status = boxStatus;
            var res = await _boxesDataController.UpdateAsync(box).ConfigureAwait(false);
            return res;
        }

        /// <summary>
        /// Writes the status by id without loading the box, for callers that hold only the id.
        /// </summary>
        public virtual async Task<bool> UpdateStatus(Guid boxId, BoxStatus boxStatus)
        {
            var res = await _boxesDataController.UpdateAsync(boxId, boxStatus).ConfigureAwait(false);
            return res;
        }

        /// <summary>
        /// Get list of boxes
        /// </summary>
        public virtual async Task<IEnumerable<BoxBaseExt>> GetAllEnabledAsync()
        {
            var res = await _boxesDataController.GetAllEnabledAsync().ConfigureAwait(false);

            return res;
        }

        /// <summary>
        /// Get all boxes without connected locks and proximity sensor
        /// </summary>
        /// <returns>list of boxes</returns>
        public virtual async Task<IEnumerable<BoxBase>> GetAll()
        {
            var res = await _boxesDataController.GetAllAsync().ConfigureAwait(false);
            return res;
        }
        ///<inheritdoc/>
        public virtual async Task<IEnumerable<BoxBase>> GetAllWithoutMaster()
        {
            var res = await _boxesDataController.GetAllWithoutMasterAsync().ConfigureAwait(false);
            return res;
        }
        /// <summary>
        /// Get box and locks by box id
        /// </summary>
        /// <param name="boxId">Box id</param>
        /// <returns>Box if found, null if not found</returns>
        public virtual async Task<Box> GetById(Guid boxId)
        {
            try
            {
                // An empty id returns null without a store query, the same result as a box that is
                // not found.
                if (boxId == Guid.Empty)
                    return null;
                var box = await _boxesDataController.GetByIdAsync(boxId).ConfigureAwait(false);
                if (box == null)
                    return null;
                var locksRes = await _locksDataController.GetByBoxIdAsync(boxId).ConfigureAwait(false);
                // All controllers are loaded once and matched to each lock in memory, instead of
                // one query per lock.
                var controllerList = await _controllersDataController.GetAllAsync().ConfigureAwait(false);
                var locks = new List<LockExt>();
                foreach (var item in locksRes)
                {
                    var lockItem = new LockExt(item)
                    {
                        Controller = controllerList.FirstOrDefault(c => c.Id == item.ControllerId)
                    };
                    // Live open states come from the StatusListener singleton, keyed by the
                    // controller's port name and its slave id converted to a byte.
                    var locksStatuses = StatusListener.Instance.GetControllerLocksStatus(lockItem.Controller.PortName,
                        Convert.ToByte(lockItem.Controller.SlaveId));
                    // Statuses are indexed by HardwareId minus one, so HardwareId counts from 1:
                    // with 8 statuses, HardwareId 3 reads index 2, while HardwareId 9 is skipped
                    // because 8 < 9, and IsLockOpen is then not set by this code.
                    if (locksStatuses != null && locksStatuses.Count() > 0 && !(locksStatuses.Count() < lockItem.HardwareId))
                    {
                        lockItem.IsLockOpen = locksStatuses[lockItem.HardwareId - 1];
                    }
                    locks.Add(lockItem);
                }
                // The proximity sensor is attached only here; GetByNumber returns the box without
                // it.
                var proximitySensorData = await _proximitySensorService.GetByBoxIdWithStatuses(box.Id).ConfigureAwait(false);
                Box boxRes = new Box(box, locks)
                {
                    ProximitySensor = proximitySensorData
                };
                return boxRes;
            }
            catch (Exception ex)
            {
                // Errors are logged and rethrown, so callers get the exception rather than a null
                // box.
                Logger.Here().Error(ex, ex.Message);
                throw;
            }
        }
        /// <summary>
        /// Builds the same Box as GetById but looks it up by number; there is no empty-id check and
        /// no proximity sensor data.
        /// </summary>
        public virtual async Task<Box> GetByNumber(int boxNumber)
        {
            try
            {
                var box = await _boxesDataController.GetByNumberAsync(boxNumber);
                if (box == null)
                    return null;
                var locksRes = await _locksDataController.GetByBoxIdAsync(box.Id).ConfigureAwait(false);
                var controllerList = await _controllersDataController.GetAllAsync().ConfigureAwait(false);
                var locks = new List<LockExt>();
                foreach (var item in locksRes)
                {
                    var lockItem = new LockExt(item);
                    lockItem.Controller = controllerList.FirstOrDefault(c => c.Id == item.ControllerId);
                    var locksStatuses = StatusListener.Instance.GetControllerLocksStatus(lockItem.Controller.PortName,
                        Convert.ToByte(lockItem.Controller.SlaveId));
                    // Same 1-based HardwareId lookup into the status list as in GetById.
                    if (locksStatuses != null && locksStatuses.Count() > 0 && !(locksStatuses.Count() < lockItem.HardwareId))
                    {
                        lockItem.IsLockOpen = locksStatuses[lockItem.HardwareId - 1];
                    }
                    locks.Add(lockItem);
                }
                Box boxRes = new Box(box, locks);
                return boxRes;
            }
            catch (Exception ex)
            {
                Logger.Here().Error(ex, ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Open all locks in box
        /// </summary>
        /// <param name="boxId">Box Id</param>
        /// <returns>True if success or false</returns>
        public virtual async Task<bool> BoxOpen(Guid boxId)
        {
            try
            {
                // An empty id returns false without touching hardware; the box row is never
                // loaded, only its locks.
                if (boxId == Guid.Empty)
                    return false;
                Logger.Here().Information("Box Service Box Found");
                var locks = await _locksDataController.GetByBoxIdAsync(boxId).ConfigureAwait(false);
                foreach (var lockItem in locks)
                {
                    var res = await _lockService.OpenAsync(lockItem, 3).ConfigureAwait(false);
                    // Subscribers are told about every attempted lock, including a failed one,
                    // with the box id, lock id and result, before the loop decides whether to
                    // stop.
                    OnLockOpen?.Invoke(boxId, lockItem.Id, res);

                    Logger.Here().Information($"BoxService OpenAsync res = {res}");
                    // The first failed lock ends the method with false, so later locks are not
                    // attempted; a box with no locks returns true.
                    if (!res) return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.Here().Error(ex, ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Set box availability
        /// </summary>
        /// <param name="boxId">box id</param>
        /// <param name="isDisable">true or false isDisable</param>
        /// <returns>True if success or false</returns>
        public virtual async Task<bool> SetBoxDisable(Guid boxId, bool isDisable = true)
        {
            try
            {
                // An empty id returns false, and store exceptions are logged and turned into false
                // rather than rethrown.
                if (boxId == Guid.Empty)
                    return false;
                var res = await _boxesDataController.UpdateDisableStatusForBox(boxId, isDisable).ConfigureAwait(false);
                return res;
            }
            catch (Exception ex)
            {
                Logger.Here().Error(ex, ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Set box availability and lock availability
        /// </summary>
        /// <param name="boxId">Box Id</param>
        /// <param name="isDisable">True or false</param>
        /// <returns>True if success or false</returns>
        public virtual async Task<bool> SetBoxAndLocksDisable(Guid boxId, bool isDisable = true)
        {
            try
            {
                if (boxId == Guid.Empty)
                    return false;
                // The box and its locks are updated through a single store call, not one call per
                // lock from here.
                var res = await _boxesDataController.UpdateDisableStatusForBoxAndLocks(boxId, isDisable);
                return res;
            }
            catch (Exception ex)
            {
                Logger.Here().Error(ex, ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Set desireTemperature to box lock int db and to hardware
        /// </summary>
        /// <param name="boxId">Box id</param>
        /// <param name="desireTemperature">temperature value - null if turn off temperature</param>
        /// <returns>true if success or false if not</returns>
        public virtual async Task<bool> SetDesireTemperature(Guid boxId, float? desireTemperature)
        {
            try
            {
                if (boxId == Guid.Empty)
                    return false;
                // The box must exist before anything is written; an empty id or a missing box
                // returns false.
                var box = await _boxesDataController.GetByIdAsync(boxId).ConfigureAwait(false);
                if (box == null)
                    return false;
                // Locks are read before the box update so the hardware step below can use the
                // first one.
                var locks = (await _locksDataController.GetByBoxIdAsync(boxId).ConfigureAwait(false)).ToList();
                box.DesireTemperature = desireTemperature;
                var res = await _boxesDataController.UpdateAsync(box).ConfigureAwait(false);
                // A box without locks only gets the stored value; no hardware command is sent and
                // the update result is returned.
                if (locks.Count <= 0)
                    return res;
                // Only the first lock's controller receives the temperature; when the value is
                // null, 100 is sent to the hardware while null stays stored on the box. The
                // hardware call's bool result does not change the return value, but an exception
                // from it is caught below and yields false.
                if (!box.DesireTemperature.HasValue)
                    await SetDesireTemperatureAsync(locks.FirstOrDefault(), 100).ConfigureAwait(false);
                else
                    await SetDesireTemperatureAsync(locks.FirstOrDefault(), box.DesireTemperature.Value).ConfigureAwait(false);
                return res;
            }
            catch (Exception ex)
            {
                Logger.Here().Error(ex, ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Set desireTemperature to hardware
        /// </summary>
        /// <param name="_lock">lock</param>
        /// <param name="desireTemperatureLock">temperature value</param>
        /// <returns>true if success or false if not</returns>
        public virtual async Task<bool> SetDesireTemperatureAsync(Lock _lock, float desireTemperatureLock)
        {
            try
            {
                if (_lock == null)
                    return false;
                // The controller is looked up by the lock's ControllerId; a missing lock or
                // controller returns false.
                var controller = await _controllersDataController.GetById(_lock.ControllerId).ConfigureAwait(false);
                if (controller == null)
                    return false;
                // The communicator for the controller's port, slave id, firmware version and
                // protocol is cast to IFreshBoxCommunicator; a communicator of another type makes
                // the cast throw, which is logged and rethrown.
                var freshBoxCommunicator = (IFreshBoxCommunicator)Communicator.GetLocksCommunicator(controller.PortName,
                    controller.SlaveId, controller.FirmwareVersion, controller.CommunicationProtocol);
                freshBoxCommunicator.SetDesiredTemperature(_lock.HardwareId, desireTemperatureLock);
                // True means only that SetDesiredTemperature returned without throwing; nothing is
                // read back from the device.
                return true;
            }
            catch (Exception ex)
            {
                Logger.Here().Error(ex, ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Enabled all boxes
        /// </summary>
        /// <returns>true if success or false if not</returns>
        public virtual async Task<bool> SetEnabledAllBoxes()
        {
            try
            {
                // Boxes are reached through the lock list, so a box with several locks is loaded
                // and saved once per lock, and a box with no locks is not touched.
                var locks = await _locksDataController.GetAllAsync().ConfigureAwait(false);
                Logger.Here()
                    .Information($"SetEnabledAllBoxes Locks count: {locks.Count()}");
                foreach (var _lock in locks)
                {
                    if (_lock.BoxId != Guid.Empty)
                    {
                        // Only Disable is changed; the rest of the loaded box is written back as
                        // read.
                        var box = await _boxesDataController.GetByIdAsync(_lock.BoxId).ConfigureAwait(false);
                        box.Disable = false;
                        await _boxesDataController.UpdateAsync(box).ConfigureAwait(false);
                    }
                    else
                    {
                        Logger.Here().Information($"BasicStructure BoxService SetEnabledAllBoxes is empty lockId: {_lock.Id}");
                    }
                }
                // True means the loop finished without an exception; the update results themselves
                // are not inspected.
                return true;
            }
            catch (Exception ex)
            {
                Logger.Here().Error(ex, ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Set stack disabled or enabled
        /// </summary>
        /// <param name="stackId">Stack id</param>
        /// <param name="isDisable">true if need to disable</param>
        /// <returns>true if all boxes were updated</returns>
        public virtual async Task<bool> SetDisabledBoxesInStack(Guid stackId, bool isDisable = true)
        {
            try
            {
                var boxes = await _boxesDataController.GetByStackIdAsync(stackId).ConfigureAwait(false);
                // A stack with no boxes returns false, the same value as a failed update.
                if (!boxes.Any())
                    return false;
                bool res = true;
                // Every box is attempted even after one fails, and any single false makes the
                // whole call return false: three boxes with results true, false, true return
                // false, yet the first and third boxes are updated.
                foreach (var box in boxes)
                {
                    var complete = await _boxesDataController.UpdateDisableStatusForBox(box.Id, isDisable).ConfigureAwait(false);
                    if (!complete)
                        res = false;
                }
                return res;
            }
            catch (Exception ex)
            {
                Logger.Here().Error(ex, ex.Message);
                return false;
            }
        }

    }
}
