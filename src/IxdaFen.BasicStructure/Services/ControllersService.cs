/*
 * Reads and updates stored controller records and keeps the lock status listener in step with
 * them. The constructor subscribes to the StatusListener singleton's read-error event, which leads
 * to ControllerNotWorks: it finds the controller by slave id and raises the lock service's
 * OnControllerNotWorks callback. ChangeControllerWorkingStatus and UpdateControllersData change
 * stored controllers and then call LockStatusListenerStart on the lock service.
 * UpdateControllersData first stops and empties the listener, refreshes each record from its
 * device, and restarts the listener on every path after that stop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IxdaFen.BasicStructure.DataAccess.Controller;
using IxdaFen.BasicStructure.Entities;
using IxdaFen.BasicStructure.Helpers;
using IxdaFen.BasicStructure.Interfaces;
using Mint.Hardware.Locks;
using Mint.Hardware.Locks.FreshBox;
using Mint.Hardware.Modbus;
using Serilog;

// ReSharper disable InconsistentlySynchronizedField
// ReSharper disable once RedundantAssignment

namespace IxdaFen.BasicStructure.Services
{
    /// <summary>
    /// ControllersService
    /// </summary>
    public class ControllersService : IControllersService
    {
        private readonly ControllersDataController _controllersDataController;
        private readonly ILockService _lockService;
        private static ILogger Logger => Log.Logger.ForContext<ControllersService>();

        /// <summary>
        /// Constructor for Js needs
        /// </summary>
        public ControllersService(ControllersDataController controllersDataController, ILockService lockService)
        {
            _controllersDataController = controllersDataController;
            _lockService = lockService;
            // The returned Task of the async handler is discarded, so the event raiser does not
            // wait for the database lookup in ControllerNotWorks.
            StatusListener.Instance.ReadErrorHandled += (comPort, slaveId, additionalData) =>
            {
                ControllerNotWorks(comPort, slaveId, additionalData);
            };
        }

        /// <summary>
        /// Get all data
        /// </summary>
        public virtual Task<IEnumerable<Entities.Controller>> GetAll()
        {
            // Returns the store's task directly without awaiting, so no logging or exception
            // handling happens in this method.
            var res = _controllersDataController.GetAllAsync();
            return res;
        }

        /// <summary>
        /// Get controller
        /// </summary>
        public virtual Task<Entities.Controller> GetById(Guid controllerId)
        {
            var res = _controllersDataController.GetById(controllerId);
            return res;
        }

        /// <summary>
        /// Set controller IsWorking status
        /// </summary>
        /// <param name="controllerId">controller id</param>
        /// <param name="isWorking">new working status</param>
        /// <returns>true if success</returns>
        public virtual async Task<bool> ChangeControllerWorkingStatus(Guid controllerId, bool isWorking)
        {
            try
            {
                Logger.Here().Information($"ChangeControllerWorkingStatus Controller Id: {controllerId} Is working: {isWorking}");
                // An empty id or a controller missing from the store returns false before anything
                // is written.
                if (controllerId == Guid.Empty)
                    return false;
                var controller = await _controllersDataController.GetById(controllerId);
                if (controller == null)
                    return false;
                var res = await _controllersDataController.SetIsWorkingStatusById(controllerId, isWorking);
                // The listener is restarted only after a successful write; a false result leaves
                // it untouched.
                if (res)
                {
                    await _lockService.LockStatusListenerStart();
                }
                return res;
            }
            catch (Exception ex)
            {
                Logger.Here().Error(ex, ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Update controllers data in db
        /// </summary>
        /// <returns>true if save success</returns>
        public virtual async Task<bool> UpdateControllersData()
        {
            try
            {
                var controllersList = await _controllersDataController.GetAllAsync();
                // A null or empty list returns before the listener is stopped, so this path needs
                // no restart.
                if (controllersList == null || controllersList.Count() == 0)
                    return false;
                // From here on every exit path, including a failed save and an exception, calls
                // LockStatusListenerStart to bring the listener back.
                StatusListener.Instance.StopListener();
                StatusListener.Instance.ClearListeningControllers();
                foreach (var controller in controllersList)
                {
                    // Each device is queried on its stored port with a fixed rate of 115200 and
                    // its slave id; the stored BoundRate is not used for this query.
                    var device = ModbusDeviceHelper.GetDeviceInfo(controller.PortName, 115200, (byte)controller.SlaveId);
                    // The record is rewritten only when the device type, hardware version, serial
                    // number or software version differs; the firmware field stores the device
                    // type cast to int.
                    if ((int)device.Type != controller.FirmwareVersion || device.HardwareVersion != controller.HardwareVersion
                        || device.SerialNumber != controller.SerialNumber || device.SoftwareVersion != controller.SoftwareVersion)
                    {
                        // The new record keeps the id, slave id, port, rate, working flag and
                        // protocol of the stored controller and takes the four version fields from
                        // the device.
                        var saveResult = await _controllersDataController.InsertOrUpdateAsync(new Entities.Controller()
                        {
                            Id = controller.Id,
                            SlaveId = controller.SlaveId,
                            PortName = controller.PortName,
                            FirmwareVersion = (int)device.Type,
                            HardwareVersion = device.HardwareVersion,
                            SerialNumber = device.SerialNumber,
                            SoftwareVersion = device.SoftwareVersion,
                            BoundRate = controller.BoundRate,
                            IsWorking = controller.IsWorking,
                            CommunicationProtocol = controller.CommunicationProtocol
                        });
                        // The first failed save stops the loop, so controllers after it are not
                        // checked.
                        if (!saveResult)
                        {
                            await _lockService.LockStatusListenerStart();
                            return false;
                        }
                    }
                }
                await _lockService.LockStatusListenerStart();
                return true;
            }
            catch (Exception e)
            {
                Logger.Here().Error(e, e.Message);
                await _lockService.LockStatusListenerStart();
                return false;
            }
        }

        private async Task ControllerNotWorks(string comPort, byte slaveId, object additionalData)
        {
            try
            {
                Logger.Here().Information($"ControllerNotWorks ReadErrorHandled SlaveId: {slaveId}; comPort: {comPort}");
                // The controller is found by slave id alone; comPort appears only in the log line
                // above.
                var controller = await _controllersDataController.GetBySlaveIdAsync(slaveId);
                if (controller == null) 
                {
                    Logger.Here().Error("Controller Id not exist");
                    return;
                }
                // Subscribers get the stored controller id; when no callback is set nothing
                // further happens.
                _lockService.OnControllerNotWorks?.Invoke(controller.Id);
            }
            catch (Exception ex)
            {
                Logger.Here().Error(ex, ex.Message);
                throw;
            }
        }
    }
}
