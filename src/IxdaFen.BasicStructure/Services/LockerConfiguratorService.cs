/*
 * Finds Modbus lock controllers on a serial port and writes what it finds into the local data
 * store as controllers, stacks, boxes, box and stack lights, and locks. Most bus-facing public
 * operations first stop the status and FreshBox temperature listeners and clear their controller
 * lists. They then call the lock service to restart status listening on both the success and the
 * error path. Discovered hardware is stored in one of two ways: merged into existing records
 * through Process, or written after all tables are wiped, as one stack per controller or from a
 * caller-supplied template. A separate routine gives every stored row a new Guid and keeps the
 * foreign keys pointing at the new values.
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
using Mint.Hardware.Devices.Entities;
using Mint.Hardware.Locks;
using Mint.Hardware.Locks.Enums;
using Mint.Hardware.Locks.FreshBox;
using Mint.Hardware.Locks.Helpers;
using Mint.Hardware.Modbus;
using Serilog;
using Controller = IxdaFen.BasicStructure.Entities.Controller;
using Lock = IxdaFen.BasicStructure.Entities.Lock;
using StackBase = IxdaFen.BasicStructure.Entities.StackBase;

namespace IxdaFen.BasicStructure.Services
{
    /// <summary>
    /// Every public method catches its own exceptions, logs them, and returns false or null instead
    /// of throwing, so callers must check the result rather than rely on exceptions.
    /// </summary>
    public class LockerConfiguratorService : ILockerConfiguratorService
    {
        private readonly BoxesDataController _boxesDataController;
        private readonly BoxLightDataController _boxLightDataController;
        private readonly ControllersDataController _controllersDataController;
        private readonly LocksDataController _locksDataController;
        private readonly StacksDataController _stacksDataController;
        private readonly StackLightDataController _stackLightDataController;
        private readonly IntrusionsDataController _intrusionsDataController;

        private readonly ILockService _lockService;
        /// <summary>
        /// Built on every access from the global Serilog logger, with this class attached as the
        /// log context.
        /// </summary>
        private static ILogger Logger => Serilog.Log.Logger.ForContext<LockerConfiguratorService>();
        /// <summary>
        /// Running box number shared by successive ProcessCreateStackStructure calls. It is reset
        /// to 1 before a rebuild, so boxes are numbered across all controllers: a first controller
        /// with 3 closed locks gets boxes 1 to 3, and the next one starts at 4.
        /// </summary>
        private int _realBoxNumber;

        public LockerConfiguratorService(ILockService lockService,
            BoxesDataController boxesDataController,
            ControllersDataController controllersDataController,
            LocksDataController locksDataController,
            StacksDataController stacksDataController,
            StackLightDataController stackLightDataController,
            BoxLightDataController boxLightDataController,
            IntrusionsDataController intrusionsDataController
        )
        {
            _lockService = lockService;
            _boxesDataController = boxesDataController;
            _controllersDataController = controllersDataController;
            _locksDataController = locksDataController;
            _stacksDataController = stacksDataController;
            _stackLightDataController = stackLightDataController;
            _boxLightDataController = boxLightDataController;
            _intrusionsDataController = intrusionsDataController;
        }

        /// <summary>
        /// Wraps the synchronous port listing in a completed task. On failure the task yields null,
        /// not an empty list.
        /// </summary>
        public virtual Task<IEnumerable<string>> GetAvailablePorts()
        {
            try
            {
                var res = DeviceHelper.GetAllPorts();
                return Task.FromResult(res);
            }
            catch (Exception ex)
            {
                Logger.Here().Error(ex, ex.Message);
                return Task.FromResult<IEnumerable<string>>(null);
            }
        }

        /// <summary>
        /// Queries one device at a fixed 115200 baud using automatic communication type. Only the
        /// status listener is restarted afterwards through the lock service; the temperature
        /// listener stopped here is not started again by this method.
        /// </summary>
        public virtual async Task<InfoModel> GetInfoModel(string portName, int slaveId)
        {
            try
            {
                StatusListener.Instance.StopListener();
                StatusListener.Instance.ClearListeningControllers();
                FreshBoxTemperatureListener.Instance.StopListener();
                FreshBoxTemperatureListener.Instance.ClearListeningControllers();

                // The int slave id is cast to byte, so values above 255 wrap around. For example,
                // 257 queries slave 1.
                var device =
                    DeviceHelper.GetDeviceInfo(portName, 115200, (byte) slaveId, CommunicationTypeEnum.Auto);

                await _lockService.LockStatusListenerStart();
                return device;
            }
            catch (Exception ex)
            {
                Logger.Here().Error(ex, ex.Message);
                await _lockService.LockStatusListenerStart();
                return null;
            }
        }

        /// <summary>
        /// Merges discovered hardware into existing records without clearing any table. Each device
        /// found by the scan is passed to Process, and the scan covers slave ids up to maxSlaveId
        /// with the given timeouts.
        /// </summary>
        public virtual async Task<bool> AutoConfiguration(string comPort, int baudRate = 115200,
            CommunicationTypeEnum communicationType = CommunicationTypeEnum.Auto, int maxSlaveId = 240,
            int readTimeOutMilliseconds = 200, int writeTimeOutMilliseconds = 200)

        {
            try
            {
                StatusListener.Instance.StopListener();
                StatusListener.Instance.ClearListeningControllers();
                FreshBoxTemperatureListener.Instance.StopListener();
                FreshBoxTemperatureListener.Instance.ClearListeningControllers();
                var devices = DeviceHelper.SearchDevices(comPort, baudRate, maxSlaveId, communicationType,
                    readTimeOutMilliseconds, writeTimeOutMilliseconds);
                var res = true;
                foreach (var device in devices)
                {
                    // The results are ANDed, so one failing device makes the overall result false
                    // while the remaining devices are still processed. For example, true, false,
                    // true gives false.
                    res &= await Process(comPort, baudRate, device, communicationType);
                    // Adds a 50 ms pause between devices before the next one is handled.
                    await Task.Delay(50);
                }

                await _lockService.LockStatusListenerStart();
                return res;
            }
            catch (Exception ex)
            {
                Logger.Here().Error(ex, ex.Message);
                await _lockService.LockStatusListenerStart();
                return false;
            }
        }

        /// <summary>
        /// Wipes the whole structure, then configures only the one device found at slaveId. Process
        /// creates only controller and lock rows, so after this call there are no stacks or boxes
        /// and the new locks have no BoxId.
        /// </summary>
        public virtual async Task<bool> ConfigurationBySlaveId(string portName, int slaveId, int baudRate = 115200)
        {
            try
            {
                StatusListener.Instance.StopListener();
                StatusListener.Instance.ClearListeningControllers();
                FreshBoxTemperatureListener.Instance.StopListener();
                FreshBoxTemperatureListener.Instance.ClearListeningControllers();
                // Tables are cleared starting with the rows that reference others (lights, then
                // boxes, then stacks) before locks, controllers and intrusions.
                await _boxLightDataController.RemoveAll();
                await _boxesDataController.RemoveAll();
                await _stackLightDataController.RemoveAll();
                await _stacksDataController.RemoveAll();
                await _locksDataController.RemoveAll();
                await _controllersDataController.RemoveAll();
                await _intrusionsDataController.RemoveAll();
                // If no device answers and this yields null, Process fails on the null model
                // inside its own try block and returns false.
                var device = ModbusDeviceHelper.SearchDeviceBySlaveId(portName, baudRate, slaveId);
                var res = await Process(portName, baudRate, device);
                await _lockService.LockStatusListenerStart();
                return res;
            }
            catch (Exception ex)
            {
                Logger.Here().Error(ex, ex.Message);
                await _lockService.LockStatusListenerStart();
                return false;
            }
        }

        /// <summary>
        /// Scans every slave id up to 240 at 115200 baud with 200 ms timeouts, then picks the
        /// device with the requested id. It returns null when nothing answers or no device matches.
        /// The listener restart is not awaited, so the returned task can complete before the
        /// restart finishes.
        /// </summary>
        public virtual Task<InfoModel> TryReadSlaveIdController(string portName, int slaveId)
        {
            try
            {
                StatusListener.Instance.StopListener();
                StatusListener.Instance.ClearListeningControllers();
                FreshBoxTemperatureListener.Instance.StopListener();
                FreshBoxTemperatureListener.Instance.ClearListeningControllers();

                var devices =
                    ModbusDeviceHelper.SearchDevices(portName, 115200, 240, 200, 200);
                _lockService.LockStatusListenerStart();
                // The slave id is compared as a byte, so 257 matches a device at slave 1.
                return Task.FromResult(!devices.Any() ? null : devices.FirstOrDefault(item => item.SlaveId == (byte) slaveId));
            }
            catch (Exception ex)
            {
                Logger.Here().Error(ex, ex.Message);
                _lockService.LockStatusListenerStart();
                return Task.FromResult<InfoModel>(null);
            }
        }

        /// <summary>
        /// Same full scan as the overload above, but returns every device found, or null when the
        /// scan finds none.
        /// </summary>
        public virtual Task<IEnumerable<InfoModel>> TryReadSlaveIdController(string portName)
        {
            try
            {
                StatusListener.Instance.StopListener();
                StatusListener.Instance.ClearListeningControllers();
                FreshBoxTemperatureListener.Instance.StopListener();
                FreshBoxTemperatureListener.Instance.ClearListeningControllers();

                var devices =
                    ModbusDeviceHelper.SearchDevices(portName, 115200, 240, 200, 200);
                _lockService.LockStatusListenerStart();
                return Task.FromResult(!devices.Any() ? null : devices);
            }
            catch (Exception ex)
            {
                Logger.Here().Error(ex, ex.Message);
                _lockService.LockStatusListenerStart();
                return Task.FromResult<IEnumerable<InfoModel>>(null);
            }
        }

        /// <summary>
        /// Clears all stored structure, scans the bus, and rebuilds stacks, boxes and locks. With
        /// no templateStructure, each controller becomes its own stack. With a template, the
        /// template's layout is used and only locks that match live hardware are attached. Tables
        /// stay empty if the scan returns null.
        /// </summary>
        public virtual async Task<bool> AutoConfigurationAndCreateBoxes(string comPort, int baudRate = 115200,
            CommunicationTypeEnum communicationType = CommunicationTypeEnum.Auto, int maxSlaveId = 240,
            int readTimeOutMilliseconds = 200, int writeTimeOutMilliseconds = 200,
            List<BoxesStack> templateStructure = null)
        {
            try
            {
                StatusListener.Instance.StopListener();
                StatusListener.Instance.ClearListeningControllers();
                FreshBoxTemperatureListener.Instance.StopListener();
                FreshBoxTemperatureListener.Instance.ClearListeningControllers();
                await _boxLightDataController.RemoveAll();
                await _boxesDataController.RemoveAll();
                await _stackLightDataController.RemoveAll();
                await _stacksDataController.RemoveAll();
                await _locksDataController.RemoveAll();
                await _controllersDataController.RemoveAll();
                await _intrusionsDataController.RemoveAll();
                var devices = DeviceHelper.SearchDevices(comPort, baudRate, maxSlaveId, communicationType,
                    readTimeOutMilliseconds, writeTimeOutMilliseconds);

                // Stays false when the scan returns null, so an empty bus reports failure after
                // the tables have already been cleared.
                var res = false;
                // Reset here, before either builder runs, so box numbers restart at 1 for each
                // rebuild.
                _realBoxNumber = 1;
                if (devices != null)
                {
                    if (templateStructure == null)
                    {
                        res = await ProcessCreateStructure(comPort, baudRate, communicationType, devices);
                    }
                    else
                    {
                        res = await ProcessCreateStructureByTemplate(comPort, baudRate, communicationType, devices,
                            templateStructure);
                    }
                }

                await _lockService.LockStatusListenerStart();
                return res;
            }
            catch (Exception ex)
            {
                Logger?.Here().Error(ex, ex.Message);
                await _lockService.LockStatusListenerStart();
                return false;
            }
        }

        /// <summary>
        /// ORs the per-device results, so the rebuild counts as successful if at least one
        /// controller produced a stack. For example, false, true, false gives true.
        /// </summary>
        private async Task<bool> ProcessCreateStructure(string comPort, int baudRate, CommunicationTypeEnum communicationType, IEnumerable<InfoModel> devices)
        {
            try
            {
                var res = false;
                foreach (var device in devices)
                {
                    res |= await ProcessCreateStackStructure(comPort, baudRate, device, communicationType);
                    // A 1 ms pause between devices.
                    await Task.Delay(1);
                }

                return res;
            }
            catch (Exception e)
            {
                // Writes the exception to the console and rethrows it, so the caller's catch logs
                // it, restarts the listener and returns false.
                Console.WriteLine(e);
                throw;
            }
        }

        /// <summary>
        /// Opens a communicator for the device and confirms it by reading its slave id. It reuses
        /// the controller row with that slave id or creates one. It then adds a stack, with its
        /// light, numbered and ordered by slave id. Each lock number from GetClosedLocks becomes a
        /// box, a box light and a lock tied to this controller. Box OrderBy is the lock number,
        /// while Number comes from the shared running counter.
        /// </summary>
        private async Task<bool> ProcessCreateStackStructure(string portName, int baudRate,
            InfoModel deviceInfoModel, CommunicationTypeEnum communicationType = CommunicationTypeEnum.Auto)
        {
            try
            {
                var hardware = Communicator.GetLocksCommunicator(portName, deviceInfoModel.SlaveId,
                    deviceInfoModel.Type, communicationType);
                if (hardware == null)
                {
                    Logger.Information("BasicStructure LockerConfiguratorService ProcessAndCreateStructure hardware == null");
                    return false;
                }

                // A device that does not answer its slave id read is skipped before anything is
                // written for it.
                if (!hardware.ReadSlaveId()) return false;
                var controller = await _controllersDataController.GetBySlaveIdAsync(deviceInfoModel.SlaveId);

                if (controller == null)
                {
                    controller = new Controller
                    {
                        Id = Guid.NewGuid(),
                        SlaveId = deviceInfoModel.SlaveId,
                        PortName = portName,
                        BoundRate = baudRate,
                        FirmwareVersion = (int) deviceInfoModel.Type,
                        HardwareVersion = deviceInfoModel.HardwareVersion,
                        SerialNumber = deviceInfoModel.SerialNumber,
                        SoftwareVersion = deviceInfoModel.SoftwareVersion,
                        IsWorking = true,
                        CommunicationProtocol = (int) communicationType
                    };
                    var isControllerCreated = await _controllersDataController.CreateAsync(controller);
                    // If the controller row cannot be created, no stack or boxes are made for this
                    // device.
                    if (!isControllerCreated) return false;
                }

                StackBase stack = null;
                // At this point controller is either the stored row or the newly created one,
                // because a failed creation has already returned.
                if (controller != null) // Create a stack
                {
                    stack = new StackBase
                    {
                        Id = Guid.NewGuid(),
                        Number = deviceInfoModel.SlaveId,
                        Description = "Auto created",
                        OrderBy = deviceInfoModel.SlaveId,
                        Type = 0,
                    };
                    await _stacksDataController.CreateAsync(stack);
                    await _stackLightDataController.CreateAsync(new StackLightModel(stack.Id));
                }

                if (stack == null) return false;
                // Only lock numbers returned here get boxes. A null result ends the method with
                // false, but the stack and its light created above remain.
                var locks = hardware.GetClosedLocks();
                Logger.Information($"{locks?.Count}");
                if (locks == null) return false;
                foreach (var lockNumber in locks)
                {
                    var box = new BoxBase
                    {
                        Id = Guid.NewGuid(),
                        StackId = stack.Id,
                        Number = _realBoxNumber,
                        Size = 1,
                        Width = 4,
                        Disable = false,
                        OrderBy = lockNumber,
                        IsMaster = false,
                        Status = BoxStatus.Free,
                        Type = BoxType.Default
                    };
                    var isCreatedBox = await _boxesDataController.CreateAsync(box);
                    // When box creation fails, no light or lock is created and the counter is not
                    // advanced, so the next box reuses the same number.
                    if (isCreatedBox)
                    {
                        await _boxLightDataController.CreateAsync(new BoxLightModel(box.Id));
                        _realBoxNumber++;

                        var lockModel = new Lock
                        {
                            Id = Guid.NewGuid(),
                            ControllerId = controller.Id,
                            BoxId = box.Id,
                            HardwareId = lockNumber,
                            Disable = false
                        };

                        var isCreatedLock = await _locksDataController.CreateAsync(lockModel);
                    }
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
        /// Builds stacks in template OrderBy order, copying stack, box and lock data from the
        /// template. A template lock is stored only if all of these hold: its controller's slave id
        /// was found by the scan, the communicator opens, the slave id read succeeds, and the
        /// lock's HardwareId is currently among the closed locks. Any unmet condition skips just
        /// that lock and leaves the box without it. A failed controller creation returns false and
        /// leaves the stacks and boxes already written in place.
        /// </summary>
        private async Task<bool> ProcessCreateStructureByTemplate(string comPort, int baudRate,
            CommunicationTypeEnum communicationType,
            IEnumerable<InfoModel> devicesInfoModels, List<BoxesStack> templateStructure)
        {
            try
            {
                var orderedStacksTemplate = templateStructure.OrderBy(item => item.OrderBy);

                foreach (var stackTemplate in orderedStacksTemplate)
                {
                    var stack = new StackBase
                    {
                        Id = Guid.NewGuid(),
                        Number = stackTemplate.Number,
                        Description = "Auto created",
                        OrderBy = stackTemplate.OrderBy,
                        Type = stackTemplate.Type,
                    };

                    await _stacksDataController.CreateAsync(stack);
                    await _stackLightDataController.CreateAsync(new StackLightModel(stack.Id));

                    // Stacks with no template boxes are still created with their light; only the
                    // box loop is skipped.
                    if (stackTemplate.Boxes == null || !(stackTemplate.Boxes.Count > 0)) continue;
                    foreach (var templateBox in stackTemplate.Boxes)
                    {
                        var box = new BoxBase
                        {
                            Id = Guid.NewGuid(),
                            StackId = stack.Id,
                            Number = templateBox.Number,
                            Size = templateBox.Size,
                            Width = templateBox.Width,
                            Disable = templateBox.Disable,
                            OrderBy = templateBox.OrderBy,
                            IsMaster = templateBox.IsMaster,
                            Status = BoxStatus.Free,
                            Type = templateBox.Type
                        };
                        var isCreatedBox = await _boxesDataController.CreateAsync(box);
                        // A box that could not be stored gets neither a light nor any locks.
                        if (!isCreatedBox) continue;
                        await _boxLightDataController.CreateAsync(new BoxLightModel(box.Id));
                        if (templateBox.Locks == null || !(templateBox.Locks.Count > 0)) continue;
                        foreach (var templateLock in templateBox.Locks)
                        {
                            // Template locks without a controller reference cannot be matched to a
                            // device and are skipped.
                            if (templateLock.Controller == null) continue;
                            if (devicesInfoModels == null || !(devicesInfoModels.Count() > 0)) continue;
                            // Devices are matched by slave id only; other template controller
                            // fields are not compared.
                            var deviceInfoModel =
                                devicesInfoModels.FirstOrDefault(item =>
                                    item.SlaveId == templateLock.Controller.SlaveId);
                            if (deviceInfoModel == null)
                                continue;
                            // A fresh communicator and closed-lock read are made for every
                            // template lock, so a box with several locks on one controller queries
                            // that controller once per lock.
                            var hardware = Communicator.GetLocksCommunicator(comPort, deviceInfoModel.SlaveId,
                                deviceInfoModel.Type, communicationType);
                            if (hardware == null) continue;
                            if (!hardware.ReadSlaveId()) continue;
                            // The controller row is shared across all template locks with the same
                            // slave id: the first matching lock creates it, and later ones find it
                            // here.
                            var controller = await _controllersDataController.GetBySlaveIdAsync(templateLock.Controller
                                .SlaveId);

                            if (controller == null)
                            {
                                controller = new Controller
                                {
                                    Id = Guid.NewGuid(),
                                    SlaveId = templateLock.Controller.SlaveId,
                                    PortName = comPort,
                                    BoundRate = baudRate,
                                    FirmwareVersion = (int) deviceInfoModel.Type,
                                    HardwareVersion = deviceInfoModel.HardwareVersion,
                                    SerialNumber = deviceInfoModel.SerialNumber,
                                    SoftwareVersion = deviceInfoModel.SoftwareVersion,
                                    IsWorking = true,
                                    CommunicationProtocol = (int) communicationType
                                };
                                var isControllerCreated = await _controllersDataController.CreateAsync(controller);
                                if (!isControllerCreated) return false;
                            }

                            var closedLocks = hardware.GetClosedLocks();
                            if (closedLocks == null || !(closedLocks.Count > 0)) continue;
                            // The template's HardwareId must be present among the currently closed
                            // locks. For example, HardwareId 5 against closed locks 1, 2 and 3 is
                            // skipped.
                            if (!closedLocks.Any(item => item == templateLock.HardwareId)) continue;
                            var lockModel = new Lock
                            {
                                Id = Guid.NewGuid(),
                                ControllerId = controller.Id,
                                BoxId = box.Id,
                                HardwareId = templateLock.HardwareId,
                                Disable = false
                            };
                            var isCreatedLock = await _locksDataController.CreateAsync(lockModel);
                        }
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                Logger.Here().Error(e, e.Message);
                return false;
            }
        }

        /// <summary>
        /// Merge mode for one device. It finds or creates the controller row by slave id, reads the
        /// closed locks, and adds a lock row for each hardware id not already stored for that slave
        /// id. New locks get no BoxId, so they are not assigned to any box. An existing controller
        /// row is not updated; the model built below only supplies field values for a new row and
        /// the Id used for locks.
        /// </summary>
        private async Task<bool> Process(string portName, int boundRate, InfoModel deviceInfoModel,
            Mint.Hardware.Locks.Enums.CommunicationTypeEnum communicationType = Mint.Hardware.Locks.Enums.CommunicationTypeEnum.Auto)
        {
            try
            {
                Logger.Here()
                    .Information(
                        $"LockerConfiguratorService Start Process for SlaveId: {deviceInfoModel.SlaveId}");
                // The model has no Id yet; one of the branches below sets it before any lock
                // refers to it.
                var controllerModel = new Controller
                {
                    SlaveId = deviceInfoModel.SlaveId,
                    BoundRate = boundRate,
                    PortName = portName,
                    FirmwareVersion = (int) deviceInfoModel.Type,
                    HardwareVersion = deviceInfoModel.HardwareVersion,
                    SerialNumber = deviceInfoModel.SerialNumber,
                    SoftwareVersion = deviceInfoModel.SoftwareVersion,
                    IsWorking = true,
                    CommunicationProtocol = (int) communicationType
                };

                var controller = await _controllersDataController.GetBySlaveIdAsync(deviceInfoModel.SlaveId);
                if (controller == null)
                {
                    //Add NEW
                    Logger.Here().Information("LockerConfiguratorService Process controller is null");
                    controllerModel.Id = Guid.NewGuid();
                    var isControllerCreated = await _controllersDataController.CreateAsync(controllerModel);
                    if (!isControllerCreated) return false;
                }
                else
                {
                    // Reusing the stored Id makes new locks attach to the controller row that
                    // already exists.
                    controllerModel.Id = controller.Id;
                }

                var hardware = Communicator.GetLocksCommunicator(portName, deviceInfoModel.SlaveId,
                    deviceInfoModel.Type, communicationType);
                if (hardware == null)
                {
                    Logger.Here().Information("BasicStructure LockerConfiguratorService Process hardware == null");
                    return false;
                }

                // A null lock list returns false, while a newly created controller row is kept.
                var locks = hardware.GetClosedLocks();
                Logger.Here()
                    .Information("LockerConfiguratorService Process: SlaveId: {0}  Locks Count: {1}",
                        hardware.SlaveId, locks?.Count);
                if (locks == null) return false;
                foreach (var hardwareId in locks)
                {
                    // The lookup is keyed by hardware id plus controller slave id, so running
                    // AutoConfiguration again does not duplicate locks that are already stored.
                    var res = await _locksDataController
                        .GetByHardwareIdAndControllerSlaveId(hardwareId, deviceInfoModel.SlaveId);
                    if (res == null)
                    {
                        Logger.Information("LockerConfiguratorService Process: Create Lock Start....");
                        Logger.Information(
                            "LockerConfiguratorService Process: ControllerId: {0}  HardwareId: {1}",
                            controllerModel.Id, hardwareId);
                        var lockModel = new Lock
                        {
                            Id = Guid.NewGuid(),
                            ControllerId = controllerModel.Id,
                            HardwareId = hardwareId,
                            Disable = false
                        };
                        await _locksDataController.CreateAsync(lockModel);
                    }
                    else
                    {
                        Logger.Information(
                            "LockerConfiguratorService Process: Current Lock exist with SlaveId: {0}  HardwareId: {1}",
                            deviceInfoModel.SlaveId, hardwareId);
                    }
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
        /// Rewrites the port name on every stored controller row in the data store only. The
        /// listeners are stopped around the update and the status listener is restarted afterwards.
        /// </summary>
        public virtual async Task<bool> ChangeConfigurationPort(string portName)
        {
            try
            {
                StatusListener.Instance.StopListener();
                StatusListener.Instance.ClearListeningControllers();
                FreshBoxTemperatureListener.Instance.StopListener();
                FreshBoxTemperatureListener.Instance.ClearListeningControllers();
                var res = await _controllersDataController.ChangePortForAllControllers(portName);
                await _lockService.LockStatusListenerStart();
                return res;
            }
            catch (Exception ex)
            {
                Logger.Here().Error(ex, ex.Message);
                await _lockService.LockStatusListenerStart();
                return false;
            }
        }

        /// <summary>
        /// Gives every stack light, stack, box light, box, lock and controller a new Guid. The
        /// order of steps matters: rows that reference a parent are found by the parent's old id
        /// and repointed to the new id before the parent's own id changes. The method stops at the
        /// first failed update and returns false, and changes already made are kept.
        /// </summary>
        public virtual async Task<bool> RegenerateStructureIds()
        {
            try
            {
                // Stack light ids are replaced first. Later steps find stack lights by StackId, so
                // changing their own Id here does not affect those lookups.
                var stackLightItems = await _stackLightDataController.GetAll();
                if (stackLightItems != null)
                {
                    foreach (var stackLightItem in stackLightItems)
                    {
                        var res = await _stackLightDataController.
                            UpdateIdAsync(stackLightItem.Id, Guid.NewGuid());
                        if (!res) return false;
                    }
                }

                //-------------------stack------------------------
                var stacksItems = await _stacksDataController.GetAllAsync();
                if (stacksItems != null)
                {
                    foreach (var stackItem in stacksItems)
                    {
                        var newStackId = Guid.NewGuid();
                        // Boxes must be fetched by the old stack id before the stack's id is
                        // changed below; otherwise the lookup would find none.
                        var boxesItems = await _boxesDataController.GetByStackIdAsync(stackItem.Id);
                        foreach (var boxItem in boxesItems)
                        {
                            boxItem.StackId = newStackId;
                            var res = await _boxesDataController.UpdateAsync(boxItem);
                            if (!res) return false;
                        }

                        var res1 = await _stacksDataController.UpdateIdAsync(stackItem.Id, newStackId);
                        if (!res1) return false;
                        // The stack light still holds the old StackId at this point, so it is
                        // found by the old value and then repointed.
                        var stackLight = await _stackLightDataController.GetByStackIdAsync(stackItem.Id);
                        if (stackLight != null)
                        {
                            stackLight.StackId = newStackId;
                            var res2 = await _stackLightDataController.
                                UpdateAsync(stackLight);
                            if (!res2) return false;
                        }
                    }
                }

                // Box light ids change before the box pass, which finds box lights by BoxId and so
                // is unaffected by their own Id.
                var boxLightItems = await _boxLightDataController.GetAllAsync();
                if (boxLightItems != null)
                {
                    foreach (var boxLightItem in boxLightItems)
                    {
                        var res = await _boxLightDataController.UpdateIdAsync(boxLightItem.Id, Guid.NewGuid());
                        if (!res) return false;
                    }
                }

                var boxesItems1 = await _boxesDataController.GetAllAsync();
                if (boxesItems1 != null)
                {
                    foreach (var boxItem in boxesItems1)
                    {
                        var newBoxId = Guid.NewGuid();
                        
                        // Locks are found by the old box id and repointed before the box's own id
                        // is replaced at the end of this iteration.
                        var lockItems = await _locksDataController.GetByBoxIdAsync(boxItem.Id);
                        if (lockItems != null)
                        {
                            foreach (var lockItem in lockItems)
                            {
                                lockItem.BoxId = newBoxId;
                                var res = await _locksDataController.UpdateAsync(lockItem);
                                if (!res) return false;
                            }
                        }
                        
                        var boxLightModel = await _boxLightDataController.GetByBoxIdAsync(boxItem.Id);
                        if (boxLightModel!=null)
                        {
                            boxLightModel.BoxId = newBoxId;
                            var res = await _boxLightDataController.UpdateAsync(boxLightModel);
                            if (!res) return false;
                        }
                        
                        // The box id is changed last, after both of its dependents have been moved
                        // to newBoxId.
                        var res1 = await _boxesDataController.UpdateIdAsync(boxItem.Id, newBoxId);
                        if (!res1) return false;
                    }
                }

                // Lock ids are replaced after their BoxId has been updated. The controller pass
                // below finds locks by ControllerId, so it still finds them.
                var lockItems1 = await _locksDataController.GetAllAsync();
                if (lockItems1 != null)
                {
                    foreach (var lockItem in lockItems1)
                    {
                        var res = await _locksDataController.UpdateIdAsync(lockItem.Id, Guid.NewGuid());
                        if (!res) return false;
                    }
                }

                var controllersItems = await _controllersDataController.GetAllAsync();
                if (controllersItems != null)
                {
                    foreach (var controllerItem in controllersItems)
                    {
                        var newControllerId = Guid.NewGuid();
                        
                        // Each lock is repointed to the new controller id before the controller
                        // row itself is renamed; reversing these steps would leave locks referring
                        // to an id that no longer exists.
                        var lockItems = await _locksDataController.GetByControllerId(controllerItem.Id);
                        if (lockItems != null)
                        {
                            foreach (var lockItem in lockItems)
                            {
                                lockItem.ControllerId = newControllerId;
                                var res = await _locksDataController.UpdateAsync(lockItem);
                                if (!res) return false;
                            }
                        }
                        

                        var res1 = await _controllersDataController.UpdateIdAsync(controllerItem.Id, newControllerId);
                        if (!res1) return false;
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                Logger.Here().Error(ex, ex.Message);
                return false;
            }
        }
    }
}
