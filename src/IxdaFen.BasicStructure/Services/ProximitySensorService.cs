/*
 * Joins proximity sensor records with their controller records into ProximitySensorExt views, and
 * drives the shared ProximitySensorListener from the same data. Sensors come from
 * ProximitySensorsDataController and controllers from ProximitySensorControllersDataController.
 * GetByBoxIdWithStatuses also asks the listener for a live reading. ProximitySensorsListener tears
 * the listener down and, unless told to stop, registers every stored controller with its sensors
 * and starts it again. Every public method catches all exceptions, logs them, and returns null or
 * false instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IxdaFen.BasicStructure.DataAccess.Controller;
using IxdaFen.BasicStructure.Entities;
using IxdaFen.BasicStructure.Enums;
using IxdaFen.BasicStructure.Interfaces;
using Serilog;
using LoggerHelper = IxdaFen.BasicStructure.Helpers.LoggerHelper;

using Mint.Hardware.ProximitySensor;
using Mint.Hardware.ProximitySensor.Entities;

namespace IxdaFen.BasicStructure.Services
{
    public class ProximitySensorService : IProximitySensorService
    {
        /// <summary>
        /// Evaluated on every access, so each log call gets a fresh contextual logger built from
        /// whatever Log.Logger is configured at that moment.
        /// </summary>
        private static ILogger Logger => Log.Logger.ForContext<ProximitySensorService>();

        private readonly ProximitySensorControllersDataController _proximitySensorControllersDataController;
        private readonly ProximitySensorsDataController _proximitySensorsDataController;

        public ProximitySensorService(ProximitySensorControllersDataController proximitySensorControllersDataController, ProximitySensorsDataController proximitySensorsDataController)
        {
            _proximitySensorControllersDataController = proximitySensorControllersDataController;
            _proximitySensorsDataController = proximitySensorsDataController;
        }

        /// <summary>
        /// Returns the raw sensor records without joining controllers; a null result means the
        /// query threw and the error was logged.
        /// </summary>
        public virtual async Task<IEnumerable<ProximitySensor>> GetAll()
        {
            try
            {
                var result = await _proximitySensorsDataController.GetAllAsync();
                return result;
            }
            catch (Exception ex)
            {
                LoggerHelper.Here(Logger).Error(ex, ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Unused sensors are enriched one at a time, with one controller lookup per sensor run in
        /// sequence, so the cost grows with the number of unused sensors.
        /// </summary>
        public virtual async Task<IEnumerable<ProximitySensorExt>> GetNotUsed()
        {
            try
            {
                var sensorListRes = await _proximitySensorsDataController.GetAllNotUsedAsync();

                var sensorList = new List<ProximitySensorExt>();
                foreach (var sensorItem in sensorListRes)
                {
                    // Unlike GetById, a missing controller does not skip the sensor: Controller is
                    // set to whatever the lookup returns while ControllerId is still copied.
                    var controllerRes = await _proximitySensorControllersDataController.GetById(sensorItem.ControllerId);
                    var sensorExt = new ProximitySensorExt()
                    {
                        Id = sensorItem.Id,
                        BoxId = sensorItem.BoxId,
                        Disable = sensorItem.Disable,
                        HardwareId = sensorItem.HardwareId,
                        Controller  = controllerRes,
                        ControllerId = sensorItem.ControllerId
                    };

                    sensorList.Add(sensorExt);
                }

                return sensorList;
            }
            catch (Exception ex)
            {
                LoggerHelper.Here(Logger).Error(ex, ex.Message);
                return null;
            }
        }
        /// <summary>
        /// Goes from a bus slave id to its controller and then to that controller's sensors, so
        /// every returned item shares the same Controller instance.
        /// </summary>
        public virtual async Task<IEnumerable<ProximitySensorExt>> GetBySlaveId(int slaveId)
        {
            try
            {
                var controllerRes = await _proximitySensorControllersDataController.GetBySlaveIdAsync(slaveId);
                if (controllerRes == null) return null;

                var sensorListRes = await _proximitySensorsDataController.GetByControllerId(controllerRes.Id);

                // If the sensor query yields null, the null-conditional returns null; otherwise
                // ToList materialises the projection so it runs inside the try block, where
                // failures are caught.
                return sensorListRes?.Select(sensorItem => new ProximitySensorExt()
                {
                    Id = sensorItem.Id,
                    BoxId = sensorItem.BoxId,
                    Disable = sensorItem.Disable,
                    HardwareId = sensorItem.HardwareId,
                    Controller = controllerRes,
                    ControllerId = sensorItem.ControllerId
                }).ToList();
            }
            catch (Exception ex)
            {
                LoggerHelper.Here(Logger).Error(ex, ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Both the sensor and its controller must exist; either lookup returning null makes the
        /// whole result null, so callers cannot tell a missing sensor from one whose controller is
        /// missing.
        /// </summary>
        public virtual async Task<ProximitySensorExt> GetById(Guid sensorId)
        {
            try
            {
                var sensorItem = await _proximitySensorsDataController.GetByIdAsync(sensorId);
                if (sensorItem == null) return null;

                var controller = await _proximitySensorControllersDataController.GetById(sensorItem.ControllerId);
                if (controller == null) return  null;

                var sensorExt = new ProximitySensorExt()
                {
                    Id = sensorItem.Id,
                    BoxId = sensorItem.BoxId,
                    Disable = sensorItem.Disable,
                    HardwareId = sensorItem.HardwareId,
                    Controller = controller,
                    ControllerId = sensorItem.ControllerId
                };
                return sensorExt;
            }
            catch (Exception ex)
            {
                LoggerHelper.Here(Logger).Error(ex, ex.Message);
                return null;
            }
        }
        /// <summary>
        /// Same join as GetById, but the sensor is found by its BoxId; null covers a missing
        /// sensor, a missing controller, or an exception.
        /// </summary>
        public virtual async Task<ProximitySensorExt> GetByBoxId(Guid boxId)
        {
            try
            {
                var proximitySensorItem = await _proximitySensorsDataController.GetByBoxIdAsync(boxId);
                if (proximitySensorItem == null) return null;

                var controller = await _proximitySensorControllersDataController.GetById(proximitySensorItem.ControllerId);
                if (controller == null) return null;

                var sensorExt = new ProximitySensorExt()
                {
                    Id = proximitySensorItem.Id,
                    BoxId = proximitySensorItem.BoxId,
                    Disable = proximitySensorItem.Disable,
                    HardwareId = proximitySensorItem.HardwareId,
                    Controller = controller,
                    ControllerId = proximitySensorItem.ControllerId
                };
                return sensorExt;
            }
            catch (Exception ex)
            {
                LoggerHelper.Here(Logger).Error(ex, ex.Message);
                return null;
            }
        }
        /// <summary>
        /// Extends GetByBoxId with IsDetectedBarrier, a live reading taken from the running
        /// ProximitySensorListener rather than from stored data.
        /// </summary>
        public virtual async Task<ProximitySensorExt> GetByBoxIdWithStatuses(Guid boxId)
        {
            try
            {
                var proximitySensorItem = await _proximitySensorsDataController.GetByBoxIdAsync(boxId);
                if (proximitySensorItem == null) return null;

                var controller = await _proximitySensorControllersDataController.GetById(proximitySensorItem.ControllerId);
                if (controller == null) return null;

                // Defaults to false, so a controller with no port, no positive slave id and no
                // positive firmware version reports no barrier, and so does a listener that
                // returns null.
                var status = false;
                // The listener is queried when any one of the three fields is set. For example,
                // PortName null, SlaveId 3 and FirmwareVersion 0 still queries, while null, 0 and
                // 0 skips it. SlaveId is narrowed to a byte for the call.
                if ((controller.PortName != null || controller.SlaveId > 0) || controller.FirmwareVersion > 0)
                    status = ProximitySensorListener.Instance.GetProximitySensorStatusByController(controller.PortName, 
                        (byte)controller.SlaveId, proximitySensorItem.HardwareId) ?? false;

                var sensorExt = new ProximitySensorExt()
                {
                    Id = proximitySensorItem.Id,
                    BoxId = proximitySensorItem.BoxId,
                    Disable = proximitySensorItem.Disable,
                    HardwareId = proximitySensorItem.HardwareId,
                    Controller = controller,
                    ControllerId = proximitySensorItem.ControllerId,
                    IsDetectedBarrier = status
                };
                return sensorExt;
            }
            catch (Exception ex)
            {
                LoggerHelper.Here(Logger).Error(ex, ex.Message);
                return null;
            }
        }


        /// <summary>
        /// The listener is stopped and emptied first, so Start and Stop pass through the same
        /// teardown. Returns false only when an exception is caught; by then StopListener may
        /// already have run, leaving the listener stopped.
        /// </summary>
        public virtual async Task<bool> ProximitySensorsListener(ListenerAction action, bool clearEvents= true)
        {
            try
            {
                LoggerHelper.Here(Logger)
                    .Information("Proximity Sensors Listener Start: start");
                ProximitySensorListener.Instance.StopListener();

                // With clearEvents false the listener's events survive the restart; the controller
                // list is cleared in either case, so no stale controller is kept.
                if(clearEvents)
                    ProximitySensorListener.Instance.ClearEvents();
                ProximitySensorListener.Instance.ClearListeningControllers();

                if (action == ListenerAction.Stop)
                    return true;

                var proximitySensorsItems = await _proximitySensorsDataController.GetAllAsync();
                var proximitySensorsItemsExt = new List<ProximitySensorExt>();

                if (proximitySensorsItems != null)
                {
                    foreach (var proximitySensor in proximitySensorsItems)
                    {
                        var controllerRes = await _proximitySensorControllersDataController.GetById(proximitySensor.ControllerId);
                        var proximitySensorExt = new ProximitySensorExt()
                        {
                            Id = proximitySensor.Id,
                            BoxId = proximitySensor.BoxId,
                            Disable = proximitySensor.Disable,
                            HardwareId = proximitySensor.HardwareId,
                            Controller = controllerRes,
                            ControllerId = proximitySensor.ControllerId,
                        };
                        proximitySensorsItemsExt.Add(proximitySensorExt);
                    }
                }
                else
                {
                    // With no sensor data the list stays empty, so controllers are still
                    // registered below, but with no sensors.
                    proximitySensorsItemsExt = new List<ProximitySensorExt>();
                }

                var proximitySensorControllers = await _proximitySensorControllersDataController.GetAllAsync();
                // Returning here skips StartListener, so with no controller data the listener
                // stays stopped even though Start was requested and true is returned.
                if (proximitySensorControllers == null) return true;

                foreach (var controller in proximitySensorControllers)
                {
                    // Where is lazy, so this passes an unevaluated filter over the shared list,
                    // which runs whenever the listener enumerates it.
                    var proximitySensorsForController = proximitySensorsItemsExt.Where(l => l.ControllerId == controller.Id);
                    // The communicator is only used to detect an unsupported combination.
                    // FirmwareVersion is cast to ProximitySensorType to pick it, and a null result
                    // is only logged; it does not cause the controller to be skipped.
                    IProximitySensorCommunicator proximitySensorCommunicator = Communicator.GetProximitySensorCommunicator(controller.PortName, controller.SlaveId, (ProximitySensorType)controller.FirmwareVersion);
                    if (proximitySensorCommunicator == null) 
                        LoggerHelper.Here(Logger).Information("Proximity Sensor Communicator not defined");

                    ProximitySensorListener.Instance.AddControllerToListening(controller.PortName, controller.SlaveId, controller.FirmwareVersion, proximitySensorsForController);
                }

                ProximitySensorListener.Instance.StartListener();

                return true;
            }
            catch (Exception ex)
            {
                LoggerHelper.Here(Logger).Error(ex, ex.Message);
                return false;
            }
        }
    }
}
