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
        private static ILogger Logger => Log.Logger.ForContext<ProximitySensorService>();

        private readonly ProximitySensorControllersDataController _proximitySensorControllersDataController;
        private readonly ProximitySensorsDataController _proximitySensorsDataController;

        public ProximitySensorService(ProximitySensorControllersDataController proximitySensorControllersDataController, ProximitySensorsDataController proximitySensorsDataController)
        {
            _proximitySensorControllersDataController = proximitySensorControllersDataController;
            _proximitySensorsDataController = proximitySensorsDataController;
        }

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

        public virtual async Task<IEnumerable<ProximitySensorExt>> GetNotUsed()
        {
            try
            {
                var lockListRes = await _proximitySensorsDataController.GetAllNotUsedAsync();

                var lockList = new List<ProximitySensorExt>();
                foreach (var lockItem in lockListRes)
                {
                    var controllerRes = await _proximitySensorControllersDataController.GetById(lockItem.ControllerId);
                    var lockExt = new ProximitySensorExt()
                    {
                        Id = lockItem.Id,
                        BoxId = lockItem.BoxId,
                        Disable = lockItem.Disable,
                        HardwareId = lockItem.HardwareId,
                        Controller  = controllerRes,
                        ControllerId = lockItem.ControllerId
                    };

                    lockList.Add(lockExt);
                }

                return lockList;
            }
            catch (Exception ex)
            {
                LoggerHelper.Here(Logger).Error(ex, ex.Message);
                return null;
            }
        }
        public virtual async Task<IEnumerable<ProximitySensorExt>> GetBySlaveId(int slaveId)
        {
            try
            {
                var controllerRes = await _proximitySensorControllersDataController.GetBySlaveIdAsync(slaveId);
                if (controllerRes == null) return null;

                var lockListRes = await _proximitySensorsDataController.GetByControllerId(controllerRes.Id);

                return lockListRes?.Select(lockItem => new ProximitySensorExt()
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
                LoggerHelper.Here(Logger).Error(ex, ex.Message);
                return null;
            }
        }

        public virtual async Task<ProximitySensorExt> GetById(Guid lockId)
        {
            try
            {
                var lockItem = await _proximitySensorsDataController.GetByIdAsync(lockId);
                if (lockItem == null) return null;

                var controller = await _proximitySensorControllersDataController.GetById(lockItem.ControllerId);
                if (controller == null) return  null;

                var lockExt = new ProximitySensorExt()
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
                LoggerHelper.Here(Logger).Error(ex, ex.Message);
                return null;
            }
        }
        public virtual async Task<ProximitySensorExt> GetByBoxId(Guid boxId)
        {
            try
            {
                var proximitySensorItem = await _proximitySensorsDataController.GetByBoxIdAsync(boxId);
                if (proximitySensorItem == null) return null;

                var controller = await _proximitySensorControllersDataController.GetById(proximitySensorItem.ControllerId);
                if (controller == null) return null;

                var lockExt = new ProximitySensorExt()
                {
                    Id = proximitySensorItem.Id,
                    BoxId = proximitySensorItem.BoxId,
                    Disable = proximitySensorItem.Disable,
                    HardwareId = proximitySensorItem.HardwareId,
                    Controller = controller,
                    ControllerId = proximitySensorItem.ControllerId
                };
                return lockExt;
            }
            catch (Exception ex)
            {
                LoggerHelper.Here(Logger).Error(ex, ex.Message);
                return null;
            }
        }
        public virtual async Task<ProximitySensorExt> GetByBoxIdWithStatuses(Guid boxId)
        {
            try
            {
                var proximitySensorItem = await _proximitySensorsDataController.GetByBoxIdAsync(boxId);
                if (proximitySensorItem == null) return null;

                var controller = await _proximitySensorControllersDataController.GetById(proximitySensorItem.ControllerId);
                if (controller == null) return null;

                var status = false;
                if ((controller.PortName != null || controller.SlaveId > 0) || controller.FirmwareVersion > 0)
                    status = ProximitySensorListener.Instance.GetProximitySensorStatusByController(controller.PortName, 
                        (byte)controller.SlaveId, proximitySensorItem.HardwareId) ?? false;

                var lockExt = new ProximitySensorExt()
                {
                    Id = proximitySensorItem.Id,
                    BoxId = proximitySensorItem.BoxId,
                    Disable = proximitySensorItem.Disable,
                    HardwareId = proximitySensorItem.HardwareId,
                    Controller = controller,
                    ControllerId = proximitySensorItem.ControllerId,
                    IsDetectedBarrier = status
                };
                return lockExt;
            }
            catch (Exception ex)
            {
                LoggerHelper.Here(Logger).Error(ex, ex.Message);
                return null;
            }
        }


        public virtual async Task<bool> ProximitySensorsListener(ListenerAction action, bool clearEvents= true)
        {
            try
            {
                LoggerHelper.Here(Logger)
                    .Information("Proximity Sensors Listener Start: start");
                ProximitySensorListener.Instance.StopListener();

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
                    proximitySensorsItemsExt = new List<ProximitySensorExt>();
                }

                var proximitySensorControllers = await _proximitySensorControllersDataController.GetAllAsync();
                if (proximitySensorControllers == null) return true;

                foreach (var controller in proximitySensorControllers)
                {
                    var proximitySensorsForController = proximitySensorsItemsExt.Where(l => l.ControllerId == controller.Id);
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
