/*
 * Reads and writes stacks along with their boxes, locks, lock controllers and stack lights, using
 * one data controller per table, and assembles them into nested view models. Read methods load a
 * stack row, then that stack's box rows, then reload each box through the box service. Some of
 * them also attach stack or box light records. The whole-layout writers first empty the light,
 * lock, stack, box detail, box and controller tables in that order. They then insert stacks,
 * boxes, controllers and locks again, either from a supplied structure, from random sizes produced
 * by GenerateSizesForBoxIn and FillMatrix, or from a fixed five-stack layout. Single-stack writes
 * log and return false on an exception, whole-layout and read methods log and rethrow, and
 * GetByBoxId has no handler.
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
using Serilog;
using Controller = IxdaFen.BasicStructure.Entities.Controller;
using Lock = IxdaFen.BasicStructure.Entities.Lock;

namespace IxdaFen.BasicStructure.Services
{
    public class StackService : IStackService
    {
        /// <summary>
        /// Built on every access from the global Serilog logger, so a logger assigned to Log.Logger
        /// after construction is still used, and each entry carries StackService as its source
        /// context.
        /// </summary>
        private static ILogger Logger { get => Log.Logger.ForContext<StackService>(); }
        /// <summary>
        /// Each data controller is bound to one table. All are set once in the constructor and only
        /// read afterwards.
        /// </summary>
        private readonly StacksDataController _stacksDataController;
        private readonly StackLightDataController _stackLightDataController;
        private readonly BoxesDataController _boxesDataController;
        private readonly LocksDataController _locksDataController;
        private readonly ControllersDataController _controllersDataController;
        private readonly BoxInfoDetailsDataController _boxInfoDetailsDataController;
        private readonly BoxLightDataController _boxLightDataController;
        /// <summary>
        /// Box assembly is delegated to this service, so the boxes returned by GetById and
        /// GetByIdWithLight hold whatever its GetById puts on a box.
        /// </summary>
        private readonly IBoxService _boxService;

        /// <summary>
        /// Stores the injected dependencies without checking them for null. A null controller
        /// surfaces only when a method that uses it runs.
        /// </summary>
        public StackService(
            IBoxService boxService,
            StacksDataController stacksDataController,
            StackLightDataController stackLightDataController,
            BoxesDataController boxesDataController,
            LocksDataController locksDataController,
            BoxInfoDetailsDataController boxInfoDetailsDataController,
            ControllersDataController controllersDataController,
            BoxLightDataController boxLightDataController
            )
        {
            _boxService = boxService;
            _stacksDataController = stacksDataController;
            _stackLightDataController = stackLightDataController;
            _boxesDataController = boxesDataController;
            _locksDataController = locksDataController;
            _boxInfoDetailsDataController = boxInfoDetailsDataController;
            _controllersDataController = controllersDataController;
            _boxLightDataController = boxLightDataController;
        }

        /// <summary>
        /// Inserts a stack row and, only if that insert reports success, a light record keyed by
        /// the new stack's Id. A null stack returns false before any call and without logging.
        /// </summary>
        public virtual async Task<bool> Create(StackBase stack)
        {
            try
            {
                if (stack == null) return false;
                var res = await _stacksDataController.CreateAsync(stack);
                // The light insert's own result is ignored, so the returned value reflects only
                // the stack insert. An exception here is still caught below, and the method then
                // returns false even though the stack row already exists.
                if (res) await _stackLightDataController.CreateAsync(new StackLightModel(stack.Id));
                return res;
            }
            catch (Exception e)
            {
                Logger.Here().Error(e, e.Message);
                return false;
            }
        }

        /// <summary>
        /// Only the stack controller is called here. This method issues no removal of the stack's
        /// boxes, locks or light itself.
        /// </summary>
        public virtual async Task<bool> Delete(Guid stackId)
        {
            try
            {
                var res = await _stacksDataController.DeleteAsync(stackId);
                return res;
            }
            catch (Exception e)
            {
                Logger.Here().Error(e, e.Message);
                return false;
            }
        }

        /// <summary>
        /// Writes only the stack row. Boxes, locks and the light are left untouched, unlike the
        /// StackStructure overload.
        /// </summary>
        public virtual async Task<bool> Update(StackBase stack)
        {
            try
            {
                var res = await _stacksDataController.UpdateAsync(stack);
                return res;
            }
            catch (Exception e)
            {
                Logger.Here().Error(e, e.Message);
                return false;
            }
        }

        /// <summary>
        /// Replaces one stack's content. It removes the stack's locks and boxes, upserts the stack
        /// row, upserts every box and lock in the structure, then upserts the light. Removing first
        /// means a box or lock missing from the incoming structure no longer belongs to the stack
        /// afterwards. Only lock rows are written; unlike UpdateStructure, lock controllers are not
        /// upserted here.
        /// </summary>
        public virtual async Task<bool> Update(StackStructure stack)
        {
            try
            {
               
                var res = false;
                // remove boxes and locks from stack
                res = await _locksDataController.RemoveAllFromStack(stack.Id);
                // The first three results are combined with OR, so a stack with no existing locks
                // or boxes (both removals false) still starts from true when the stack upsert
                // succeeds. For example, false, false, true gives true. Any later box or lock
                // upsert returning false then turns the result false.
                res |= await _boxesDataController.RemoveByStackId(stack.Id);
                
                // update stack info
                res |= await _stacksDataController.InsertOrUpdateAsync(new StackBase()
                   {
                       Id = stack.Id,
                       Description = stack.Description,
                       Number = stack.Number,
                       Options = stack.Options,
                       OrderBy = stack.OrderBy,
                       Type = stack.Type
                   }
                    );
              
                // insert or update all boxes from stack
                foreach (var box in stack.Boxes)
                {
                    // The & in &= does not short-circuit, so every remaining box and lock is still
                    // written after one upsert has returned false. Each box keeps the StackId it
                    // arrives with; stack.Id is not copied onto it here.
                    res &= await _boxesDataController.InsertOrUpdateAsync(new Box()
                    {
                        Id = box.Id,
                        Deviation = box.Deviation,
                        Disable = box.Disable,
                        Number = box.Number,
                        Size = box.Size,
                        Width = box.Width,
                        Status = box.Status,
                        Temperature = box.Temperature,
                        Type = box.Type,
                        DesireTemperature = box.DesireTemperature,
                        IsMaster = box.IsMaster,
                        OrderBy = box.OrderBy,
                        StackId = box.StackId,
                        OpenTime = box.OpenTime,
                    });
                    
                    // insert or update all locks from box
                    foreach (var itemLock in box.Locks)
                    {
                        // Locks keep their incoming BoxId and ControllerId as well, so they only
                        // line up with the boxes written above if the caller supplied matching
                        // ids.
                        res &= await _locksDataController.InsertOrUpdateAsync(new Lock()
                        {
                            Id = itemLock.Id,
                            Disable = itemLock.Disable,
                            BoxId = itemLock.BoxId,
                            ControllerId = itemLock.ControllerId,
                            HardwareId = itemLock.HardwareId
                        });
                    }
                }

                // insert or update stack light
                if (stack.StackLight != null) await _stackLightDataController.InsertOrUpdateAsync(stack.StackLight);
                else
                {
                    // With no light supplied, an enabled light with both range bounds at 0 and a
                    // fresh Id is written for the stack. Neither light upsert affects the returned
                    // result.
                    await _stackLightDataController.InsertOrUpdateAsync(new StackLightModel()
                    {
                        Id = Guid.NewGuid(),
                        Enabled = true,
                        StartRange = 0,
                        EndRange = 0,
                        StackId = stack.Id
                    });
                }

                Logger.Here().Information("InsertOrUpdateAsync");
                return res;
            }
            catch (Exception e)
            {
                Logger.Here().Error(e, e.Message);
                return false;
            }
        }

        /// <summary>
        /// Loads the full stack with all its boxes only to confirm that the stack exists. An
        /// unknown id returns false without calling the number update. Exceptions rethrown by
        /// GetById are caught here and turn into false.
        /// </summary>
        public virtual async Task<bool> UpdateStackNumber(Guid stackId, int newNumber)
        {
            try
            {
                var stack = await GetById(stackId);
                if (stack == null) return false;
                // The new number is passed through without any range or uniqueness check in this
                // method.
                var res = await _stacksDataController.UpdateStackNumberAsync(stackId, newNumber);
                return res;
            }
            catch (Exception e)
            {
                Logger.Here().Error(e, e.Message);
                return false;
            }
        }


        /// <summary>
        /// Costs one query for the stack list plus, per stack, the queries made by GetById (one for
        /// the box list and one box-service call per box). A stack removed between the two steps
        /// comes back from GetById as null and is added to the list as a null entry.
        /// </summary>
        public virtual async Task<IEnumerable<BoxesStack>> GetAll()
        {
            try
            {
                var res = await _stacksDataController.GetAllAsync();
                // A null list from the data controller gives null. An empty list gives an empty
                // result.
                if (res == null) return null;
                var boxesStackList = new List<BoxesStack>();
                foreach (var stack in res)
                {
                    var boxesStack = await GetById(stack.Id);
                    boxesStackList.Add(boxesStack);
                }

                return boxesStackList;
               
            }catch (Exception ex)
            {
                Logger.Here().Error(ex, ex.Message);
                // Unlike the single-stack writes, read failures are logged and then rethrown with
                // their original stack trace.
                throw;
            }
        }

        /// <summary>
        /// Flattens every box in every stack into id and number pairs. The stack a box belongs to
        /// and its position are not carried over. A null box list gives null, and an empty one
        /// gives a structure with an empty ListBoxes.
        /// </summary>
        public virtual async Task<SimplifiedStructure> GetSimplifiedStructure()
        {
            try
            {
                var listBoxes = await _boxesDataController.GetAllAsync();
                if (listBoxes == null) return null;

                var boxesList = new SimplifiedStructure
                {
                    ListBoxes = new List<SimplifiedBox>()
                };
                
                foreach (var box in listBoxes)
                {
                    boxesList.ListBoxes.Add(
                        new SimplifiedBox()
                        {
                            BoxId = box.Id,
                            BoxNumber = box.Number
                        }
                    );
                }

                return boxesList;
               
            }catch (Exception ex)
            {
                Logger.Here().Error(ex, ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Which stack counts as master is decided by the data controller. This method only expands
        /// that stack into its boxes through GetById, and returns null when there is no master
        /// stack.
        /// </summary>
        public virtual async Task<BoxesStack> GetMasterStack()
        {
            try
            {
                var masterStackBase = await _stacksDataController.GetMasterStack();
                
                if (masterStackBase == null) return null;
                
                var masterStack = await GetById(masterStackBase.Id);
                return masterStack;
               
            }catch (Exception ex)
            {
                Logger.Here().Error(ex, ex.Message);
                throw;
            }
        }
        
        /// <summary>
        /// Same lookup as GetMasterStack, but it returns the bare stack row without loading any
        /// boxes.
        /// </summary>
        public virtual async Task<StackBase> GetMasterStackBase()
        {
            try
            {
                var masterStackBase = await _stacksDataController.GetMasterStack();
                return masterStackBase;
               
            }catch (Exception ex)
            {
                Logger.Here().Error(ex, ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Builds a stack from three sources: the stack row, the stack's box rows (used only for
        /// their Ids), and each box as reloaded by the box service. Boxes keep the order in which
        /// GetByStackIdAsync returns them. An unknown stack id gives null.
        /// </summary>
        public virtual async Task<BoxesStack> GetById(Guid stackId)
        {
            try
            {
                var stack = await _stacksDataController.GetByIdAsync(stackId);
                if (stack == null) return null;
                var boxesRes = await _boxesDataController.GetByStackIdAsync(stack.Id);
                    
                var boxes = new List<Box>();
                // If the box query returned null rather than an empty list, this foreach throws a
                // NullReferenceException, which is logged and rethrown below.
                foreach (var item in boxesRes)
                {
                    var boxItem = await _boxService.GetById(item.Id);
                    boxes.Add(boxItem);
                }
                var boxesStack = new BoxesStack
                {
                    Id = stack.Id,
                    Description = stack.Description,
                    Number = stack.Number,
                    OrderBy = stack.OrderBy,
                    Boxes = boxes,
                    Type = stack.Type,
                    Options = stack.Options
                };
                return boxesStack;
               
            } catch (Exception ex)
            {
                Logger.Here().Error(ex, ex.Message);
                throw;
            }
        }

        /// <summary>
        /// The only method without a try/catch, so exceptions from the data controller reach the
        /// caller unlogged.
        /// </summary>
        public virtual async Task<StackBase> GetByBoxId(Guid boxId)
        {
            var res = await _stacksDataController.GetByBoxIdAsync(boxId);
            return res;
        }

        /// <summary>
        /// Produces one StackStructure per stored stack, which is the same shape that
        /// UpdateStructure and the Update overload take back. The light is assigned only when one
        /// is found. Otherwise StackLight keeps whatever the StackStructure constructor leaves in
        /// it.
        /// </summary>
        public virtual async Task<IEnumerable<StackStructure>> GetStructure()
        {
            try
            {
                var res = await _stacksDataController.GetAllAsync();
                if (res == null) return null;
                var boxesStackList = new List<StackStructure>();
                foreach (var stack in res)
                {
                    var boxesStack = await GetById(stack.Id);
                    var boxesStackLightExt  = new StackStructure(boxesStack);
                    var stackLight = await _stackLightDataController.GetByStackIdAsync(stack.Id);
                    if (stackLight != null) boxesStackLightExt.StackLight = stackLight;
                    
                    
                    boxesStackList.Add(boxesStackLightExt);
                }

                return boxesStackList;
               
            }catch (Exception ex)
            {
                Logger.Here().Error(ex, ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Same pattern as GetStructure, but each stack is loaded through GetByIdWithLight, so
        /// every box also carries its own light record.
        /// </summary>
        public virtual async Task<IEnumerable<StackLightExt>> GetAllWithLight()
        {
            try
            {
                var res = await _stacksDataController.GetAllAsync();
                if (res == null) return null;
                var boxesStackList = new List<StackLightExt>();
                foreach (var stack in res)
                {
                    var boxesStack = await GetByIdWithLight(stack.Id);
                    var boxesStackLightExt  = new StackLightExt(boxesStack);
                    var stackLight = await _stackLightDataController.GetByStackIdAsync(stack.Id);
                    if (stackLight != null) boxesStackLightExt.StackLight = stackLight;
                    
                    
                    boxesStackList.Add(boxesStackLightExt);
                }

                return boxesStackList;
               
            }catch (Exception ex)
            {
                Logger.Here().Error(ex, ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Mirrors GetById, with each box wrapped in a BoxLightExt that holds its box light. That
        /// adds a third query per box on top of the box list and the box-service call.
        /// </summary>
        public virtual async Task<StackWithBoxesLight> GetByIdWithLight(Guid stackId)
        {
            try
            {
                var stack = await _stacksDataController.GetByIdAsync(stackId);
                if (stack == null) return null;
                var boxesRes = await _boxesDataController.GetByStackIdAsync(stack.Id);
                    
                var boxes = new List<BoxLightExt>();
                foreach (var item in boxesRes)
                {
                    var boxItem = await _boxService.GetById(item.Id);
                    var boxLightExt  = new BoxLightExt(boxItem)
                    {
                        BoxLight = await _boxLightDataController.GetByBoxIdAsync(item.Id)
                    };
                    boxes.Add(boxLightExt);
                }
                var boxesStack = new StackWithBoxesLight
                {
                    Id = stack.Id,
                    Description = stack.Description,
                    Number = stack.Number,
                    OrderBy = stack.OrderBy,
                    Boxes = boxes,
                    Options = stack.Options,
                    Type = stack.Type
                };
                return boxesStack;
               
            } catch (Exception ex)
            {
                Logger.Here().Error(ex, ex.Message);
                throw;
            }
        }
        
        
        /// <summary>
        /// Rebuilds the whole stored layout from the given list. All six tables are emptied before
        /// any insert, lights and locks first and controllers last. The results of the individual
        /// upserts are ignored, so the method returns true whenever nothing throws. Box detail rows
        /// are removed and are not written back here.
        /// </summary>
        public virtual async Task<bool> UpdateStructure(List<StackStructure> structure)
        {
            try
            {
                // Each removal is awaited in turn. If a later insert throws, the exception is
                // logged and rethrown, and this method does not restore the rows it already
                // removed.
                await _stackLightDataController.RemoveAll();
                await _locksDataController.RemoveAll();
                await _stacksDataController.RemoveAll();
                await _boxInfoDetailsDataController.RemoveAll();
                await _boxesDataController.RemoveAll();
                await _controllersDataController.RemoveAll();


                // A null structure only throws here, after all six tables have already been
                // emptied.
                foreach (var item in structure)
                {
                    await _stacksDataController.InsertOrUpdateAsync(new StackBase()
                        {
                            Id = item.Id,
                            Description = item.Description,
                            Number = item.Number,
                            Options = item.Options,
                            OrderBy = item.OrderBy,
                            Type = item.Type
                        }
                        );

                    // As in Update(StackStructure), boxes and locks keep the StackId, BoxId and
                    // ControllerId values they arrive with.
                    foreach (var box in item.Boxes)
                    {
                        await _boxesDataController.InsertOrUpdateAsync(new Box()
                        {
                            Id = box.Id,
                            Deviation = box.Deviation,
                            Disable = box.Disable,
                            Number = box.Number,
                            Size = box.Size,
                            Width = box.Width,
                            Status = box.Status,
                            Temperature = box.Temperature,
                            Type = box.Type,
                            DesireTemperature = box.DesireTemperature,
                            IsMaster = box.IsMaster,
                            OrderBy = box.OrderBy,
                            StackId = box.StackId,
                            OpenTime = box.OpenTime,
                        });
                        foreach (var itemLock in box.Locks)
                        {
                            // A controller is written once for every lock that references it.
                            // Locks sharing a controller upsert the same Id repeatedly. A lock
                            // without a Controller object is still stored with its ControllerId as
                            // given.
                            if (itemLock.Controller != null)
                            { await _controllersDataController.InsertOrUpdateAsync(new Controller()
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
                                }); }

                            await _locksDataController.InsertOrUpdateAsync(new Lock()
                            {
                                Id = itemLock.Id,
                                Disable = itemLock.Disable,
                                BoxId = itemLock.BoxId,
                                ControllerId = itemLock.ControllerId,
                                HardwareId = itemLock.HardwareId
                            });
                        }
                    }

                    // Each stack receives either its supplied light or a default enabled light
                    // with zero range and a new Id.
                    if (item.StackLight != null) await _stackLightDataController.InsertOrUpdateAsync(item.StackLight);
                    else
                    {
                        await _stackLightDataController.InsertOrUpdateAsync(new StackLightModel()
                        {
                            Id = Guid.NewGuid(),
                            Enabled = true,
                            StartRange = 0,
                            EndRange = 0,
                            StackId = item.Id
                        });
                    }
                }

                return true;
               
            } catch (Exception ex)
            {
                Logger.Here().Error(ex, ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Replaces the stored layout with countStacks generated stacks. Each stack gets one
        /// controller whose SlaveId equals the stack number, a column of random-height boxes of
        /// width 4 whose heights add up to maxHeight, one lock per box, and a default light. A
        /// countStacks of 0 or less still empties every table and then creates nothing.
        /// </summary>
        public virtual async Task<bool> CreateFakeStructure(int countStacks, List<int> availableSizesHeight, int maxHeight)
        {
            try
            {
                await _stackLightDataController.RemoveAll();
                await _locksDataController.RemoveAll();
                await _stacksDataController.RemoveAll();
                await _boxInfoDetailsDataController.RemoveAll();
                await _boxesDataController.RemoveAll();
                await _controllersDataController.RemoveAll();

                // Box numbers run on across stacks rather than restarting. With three boxes per
                // stack, stack 1 has 1 to 3 and stack 2 starts at 4.
                var realBoxNumber = 1;
                var stackNumber = 1;
                while (stackNumber <= countStacks)
                {
                    var stack = new StackBase()
                    {
                        Id = Guid.NewGuid(),
                        Description = "Fake Creation",
                        Number = stackNumber,
                        Options = "{}",
                        OrderBy = stackNumber,
                        Type = 1
                    };
                    await _stacksDataController.InsertOrUpdateAsync(stack);
                    var controller = new Controller
                    {
                        Id = Guid.NewGuid(),
                        BoundRate = 115200,
                        FirmwareVersion = 101,
                        PortName = "/dev/fake_port",
                        SlaveId = stack.Number,
                        HardwareVersion = 1,
                        SoftwareVersion = 1,
                        SerialNumber = 1,
                        IsWorking = true
                    };
                    await _controllersDataController.InsertOrUpdateAsync(controller);

                    // Integer division picks the master stack. countStacks 5 gives 5/2+1 = 3, 4
                    // gives 3, and 1 gives 1, so exactly one stack takes this branch whenever
                    // countStacks is at least 1.
                    if (stackNumber == countStacks / 2 + 1)
                    {
                        var masterBoxNumber = 2;
                        // The generator fills maxHeight-6, and the 6 inserted at index 1 brings
                        // the total back to maxHeight. For example, maxHeight 20 gives random
                        // sizes summing to 14, and after the insert the list sums to 20. maxHeight
                        // must exceed 6. At exactly 6 the generator returns an empty list and
                        // Insert(1, 6) throws. Below 6 the generator's fallback fails on a
                        // negative count.
                        var newRandomSizesForStack = GenerateSizesForBoxIn(availableSizesHeight, maxHeight-6);
                        newRandomSizesForStack.Insert(masterBoxNumber-1, 6);
                        var boxNumber = 1;

                        while (boxNumber <= newRandomSizesForStack.Count)
                        {
                            
                            var box = new Box()
                            {
                                Id = Guid.NewGuid(),
                                Deviation = null,
                                Disable = false,
                                Number = boxNumber == masterBoxNumber ? 0 : realBoxNumber,
                                Size = newRandomSizesForStack[boxNumber-1],
                                Width = 4,
                                Status = BoxStatus.Free,
                                Temperature = null,
                                Type = BoxType.Default,
                                DesireTemperature = null,
                                IsMaster = boxNumber == masterBoxNumber,
                                OrderBy = boxNumber,
                                StackId = stack.Id,
                                OpenTime = null,
                            };
                            
                            await _boxesDataController.InsertOrUpdateAsync(box);
                            // Skipping the increment for the master keeps box numbers contiguous.
                            // With three boxes before the master in earlier stacks, the boxes
                            // around it become 4, 0, 5.
                            if (boxNumber != masterBoxNumber) realBoxNumber++;

                            // HardwareId is the box's position within its own stack, so ids
                            // restart at 1 on each stack's controller, and the master box still
                            // uses id 2.
                            var lockItem = new Lock()
                            {
                                Id = Guid.NewGuid(),
                                Disable = false,
                                BoxId = box.Id,
                                ControllerId = controller.Id,
                                HardwareId = boxNumber,
                            };
                            await _locksDataController.InsertOrUpdateAsync(lockItem);
                            boxNumber += 1;
                        }
                    }
                    else
                    {
                        // Non-master stacks fill the full maxHeight with no reserved slot.
                        var newRandomSizesForStack = GenerateSizesForBoxIn(availableSizesHeight, maxHeight);
                        var boxNumber = 1;
                        while (boxNumber <= newRandomSizesForStack.Count)
                        {
                            var box = new Box()
                            {
                                Id = Guid.NewGuid(),
                                Deviation = null,
                                Disable = false,
                                Number = realBoxNumber,
                                Size = newRandomSizesForStack[boxNumber -1],
                                Width = 4,
                                Status = BoxStatus.Free,
                                Temperature = null,
                                Type = BoxType.Default,
                                DesireTemperature = null,
                                IsMaster = false,
                                OrderBy = boxNumber,
                                StackId = stack.Id,
                                OpenTime = null,
                            };
                            await _boxesDataController.InsertOrUpdateAsync(box);
                            realBoxNumber++;

                            var lockItem = new Lock()
                            {
                                Id = Guid.NewGuid(),
                                Disable = false,
                                BoxId = box.Id,
                                ControllerId = controller.Id,
                                HardwareId = boxNumber,
                            };


                            await _locksDataController.InsertOrUpdateAsync(lockItem);
                            boxNumber += 1;
                        }
                    }

                    // Each generated stack gets an enabled light with both range bounds at 0.
                    await _stackLightDataController.InsertOrUpdateAsync(new StackLightModel()
                    {
                        Id = Guid.NewGuid(),
                        Enabled = true,
                        StartRange = 0,
                        EndRange = 0,
                        StackId = stack.Id
                    });

                    stackNumber += 1;
                }

                return true;
                
            } catch (Exception ex)
            {
                Logger.Here().Error(ex, ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Same overall flow as the height-only overload, but each stack is a grid from FillMatrix.
        /// Each row has one height, and its cells carry widths that add up to maxWidth. Every cell
        /// becomes its own box with one lock, and all boxes in a row share OrderBy equal to the row
        /// index.
        /// </summary>
        public virtual async Task<bool> CreateFakeStructure(int countStacks, List<int> availableSizesHeight,
            List<int> availableSizesWidth, int maxHeight, int maxWidth)
        {
            try
            {
                await _stackLightDataController.RemoveAll();
                await _locksDataController.RemoveAll();
                await _stacksDataController.RemoveAll();
                await _boxInfoDetailsDataController.RemoveAll();
                await _boxesDataController.RemoveAll();
                await _controllersDataController.RemoveAll();

                var realBoxNumber = 1;
                var stackNumber = 1;
                while (stackNumber <= countStacks)
                {
                    var stack = new StackBase()
                    {
                        Id = Guid.NewGuid(),
                        Description = "Fake Creation",
                        Number = stackNumber,
                        Options = "{}",
                        OrderBy = stackNumber,
                        Type = 1
                    };
                    await _stacksDataController.InsertOrUpdateAsync(stack);
                    var controller = new Controller
                    {
                        Id = Guid.NewGuid(),
                        BoundRate = 115200,
                        FirmwareVersion = 101,
                        PortName = "/dev/fake_port",
                        SlaveId = stack.Number,
                        HardwareVersion = 1,
                        SoftwareVersion = 1,
                        SerialNumber = 1,
                        IsWorking = true
                    };
                    await _controllersDataController.InsertOrUpdateAsync(controller);
                    // Lock hardware ids count cells across the whole stack and restart at 1 for
                    // each stack. Rows [[(4,2),(4,2)],[(6,4)],[(2,4)]] give hardware ids 1 to 4,
                    // OrderBy values 1, 1, 2, 3, and box numbers r, r+1, 0, r+2, where r is the
                    // running counter.
                    var hardwareId = 1;

                    if (stackNumber == countStacks / 2 + 1)
                    {
                        var masterBoxNumber = 2;
                        // With createMasterBox true, row 2 holds a single cell of height 6
                        // spanning maxWidth. That row therefore yields exactly one box with Number
                        // 0 and IsMaster set.
                        var newRandomSizesForStack = FillMatrix(availableSizesHeight, availableSizesWidth, maxHeight,
                            maxWidth, true);
                        for (var boxNumber = 1; boxNumber <= newRandomSizesForStack.Length; boxNumber++)
                        {
                            var j = 1;
                            while (j <= newRandomSizesForStack[boxNumber-1].Length)
                            {
                                var box = new Box()
                                {
                                    Id = Guid.NewGuid(),
                                    Deviation = null,
                                    Disable = false,
                                    Number = boxNumber == masterBoxNumber ? 0 : realBoxNumber,
                                    Size = newRandomSizesForStack[boxNumber-1][j-1].Item1,
                                    Width = newRandomSizesForStack[boxNumber-1][j-1].Item2,
                                    Status = BoxStatus.Free,
                                    Temperature = null,
                                    Type = BoxType.Default,
                                    DesireTemperature = null,
                                    IsMaster = boxNumber == masterBoxNumber,
                                    OrderBy = boxNumber,
                                    StackId = stack.Id,
                                    OpenTime = null,
                                };
                                await _boxesDataController.InsertOrUpdateAsync(box);
                                // The running number is not advanced for the master row, so
                                // numbering continues unbroken after it, as in the other overload.
                                if (boxNumber != masterBoxNumber) realBoxNumber++;

                                var lockItem = new Lock()
                                {
                                    Id = Guid.NewGuid(),
                                    Disable = false,
                                    BoxId = box.Id,
                                    ControllerId = controller.Id,
                                    HardwareId = hardwareId++,
                                };
                                await _locksDataController.InsertOrUpdateAsync(lockItem);
                                j += 1;
                            }
                        }
                    }
                    else
                    {
                        // Non-master stacks are filled entirely from random heights and widths.
                        var newRandomSizesForStack = FillMatrix(availableSizesHeight, availableSizesWidth, maxHeight, maxWidth, false);
                        for (var boxNumber = 1; boxNumber <= newRandomSizesForStack.Length; boxNumber++)
                        {
                            var j = 1;
                            while (j <= newRandomSizesForStack[boxNumber-1].Length)
                            {
                                var box = new Box()
                                {
                                    Id = Guid.NewGuid(),
                                    Deviation = null,
                                    Disable = false,
                                    Number = realBoxNumber,
                                    Size = newRandomSizesForStack[boxNumber-1][j-1].Item1,
                                    Width = newRandomSizesForStack[boxNumber-1][j-1].Item2,
                                    Status = BoxStatus.Free,
                                    Temperature = null,
                                    Type = BoxType.Default,
                                    DesireTemperature = null,
                                    IsMaster = false,
                                    OrderBy = boxNumber,
                                    StackId = stack.Id,
                                    OpenTime = null,
                                };
                                await _boxesDataController.InsertOrUpdateAsync(box);
                                realBoxNumber++;

                                var lockItem = new Lock()
                                {
                                    Id = Guid.NewGuid(),
                                    Disable = false,
                                    BoxId = box.Id,
                                    ControllerId = controller.Id,
                                    HardwareId = hardwareId++,
                                };


                                await _locksDataController.InsertOrUpdateAsync(lockItem);
                                j += 1;
                            }
                        }
                    }

                    await _stackLightDataController.InsertOrUpdateAsync(new StackLightModel()
                    {
                        Id = Guid.NewGuid(),
                        Enabled = true,
                        StartRange = 0,
                        EndRange = 0,
                        StackId = stack.Id
                    });

                    stackNumber += 1;
                }

                return true;
                
            } catch (Exception ex)
            {
                Logger.Here().Error(ex, ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Fills maxSize by drawing random entries from the allowed sizes. An entry is added if the
        /// list is empty or if it fits under the remaining room. The list is cleared once it
        /// overshoots, which only happens when a first entry is larger than maxSize. With sizes [2,
        /// 4] and maxSize 6, drawing 4, then 4 (skipped, since 8 exceeds 6), then 2 gives [4, 2].
        /// </summary>
        private static List<int> GenerateSizesForBoxIn(List<int> listAvailableSizesOfBox, int maxSize)
        {
            var newFiller = new List<int>();
            var rand = new Random();
            var c = 0;
            // The loop ends as soon as the sum equals maxSize, so a maxSize of 0 returns an empty
            // list without drawing anything.
            while (newFiller.Sum() != maxSize)
            {
                // With an empty size list, Next(0) returns 0 and the indexing on the next line
                // throws. Random draws differ from call to call because a new Random is created on
                // every call.
                var x = rand.Next(listAvailableSizesOfBox.Count);
                var boxHeight = listAvailableSizesOfBox[x];
                switch (newFiller.Sum())
                {
                    // This order matters. The overshoot check runs first, so a list holding a
                    // single oversized first entry is cleared on the next pass instead of being
                    // kept.
                    case var s when s > maxSize:
                        newFiller.Clear();
                        break;
                    // The first draw is always accepted, even if it is larger than maxSize. The
                    // case above clears it again on the following pass.
                    case var s when newFiller.Count == 0:
                        newFiller.Add(boxHeight);
                        break;
                    case var s when !(newFiller.Sum() + boxHeight > maxSize):
                        newFiller.Add(boxHeight);
                        break;
                }

                // c counts loop passes, not completed fills. After 100 passes the method gives up
                // and returns maxSize entries of 1, even when 1 is not an allowed size. For
                // example, maxSize 5 gives [1, 1, 1, 1, 1]. A negative maxSize can never be
                // matched, so it always reaches this fallback, where Enumerable.Repeat throws on
                // the negative count.
                c++;
                if (c >= 100)
                    return Enumerable.Repeat(1, maxSize).ToList();
            }

            return newFiller;
        }

        /// <summary>
        /// Returns a jagged array of rows, one per random height, whose sums add up to maxHeight.
        /// Each row holds (height, width) pairs with independently drawn widths that add up to
        /// maxWidth. It is public and virtual, unlike the private static generator it calls.
        /// </summary>
        public virtual (int, int)[][] FillMatrix(List<int> availableSizesHeight, List<int> availableSizesWidth, int maxHeight,
            int maxWidth, bool createMasterBox)
        {
            List<int> sizesHeight;
            (int, int)[][] newMatrix;

            if (createMasterBox)
            {
                // The same rule as in the first CreateFakeStructure applies: maxHeight-6 is
                // generated, and a 6 is inserted at index 1, so maxHeight must exceed 6 or the
                // Insert throws.
                sizesHeight = GenerateSizesForBoxIn(availableSizesHeight, maxHeight - 6);
                sizesHeight.Insert(1, 6);

            
                newMatrix = new (int, int)[sizesHeight.Count][];
            
                for (var i = 0; i < sizesHeight.Count; i++)
                {
                    // Row 1 is the inserted master slot. It gets one cell of full width instead of
                    // random widths, and the continue skips the width generator for it.
                    if (i == 1)
                    {
                        newMatrix[i] = new[] { (sizesHeight[i], maxWidth) };
                        continue;
                    }
                    var newWidth = GenerateSizesForBoxIn(availableSizesWidth, maxWidth);
                    newMatrix[i] = new (int, int)[newWidth.Count];
                    for (var j = 0; j < newWidth.Count; j++)
                    {
                        newMatrix[i][j] = (sizesHeight[i], newWidth[j]);
                    }
                }
            }
            else
            {
                sizesHeight = GenerateSizesForBoxIn(availableSizesHeight, maxHeight);
                
                newMatrix = new (int, int)[sizesHeight.Count][];

                for (var i = 0; i < sizesHeight.Count; i++)
                {
                    var newWidth = GenerateSizesForBoxIn(availableSizesWidth, maxWidth);
                    newMatrix[i] = new (int, int)[newWidth.Count];
                    for (var j = 0; j < newWidth.Count; j++)
                    {
                        newMatrix[i][j] = (sizesHeight[i], newWidth[j]);
                    }
                }
            }

            return newMatrix;
        }
        
        /// <summary>
        /// Replaces the stored layout with five fixed stacks. Stack 3 has six boxes with a master
        /// at position 2. Stack 5 has seven boxes. Stacks 1, 2 and 4 have ten boxes each. Only the
        /// box and lock Ids are random. Box numbers run on across stacks: stacks 1 and 2 get 1 to
        /// 20, stack 3 gets 21 to 25 plus a 0 for its master, stack 4 gets 26 to 35, and stack 5
        /// gets 36 to 42.
        /// </summary>
        public virtual async Task<bool> CreateHardcodeFakeStructure()
        {
            try
            {
                await _stackLightDataController.RemoveAll();
                await _locksDataController.RemoveAll();
                await _stacksDataController.RemoveAll();
                await _boxInfoDetailsDataController.RemoveAll();
                await _boxesDataController.RemoveAll();
                await _controllersDataController.RemoveAll();

                var realBoxNumber = 1;
                var stackNumber = 1;
                while (stackNumber <= 5)
                {
                    var stack = new StackBase()
                    {
                        Id = Guid.NewGuid(),
                        Description = "Fake Creation",
                        Number = stackNumber,
                        Options = "{}",
                        OrderBy = stackNumber,
                        Type = 1
                    };
                    await _stacksDataController.InsertOrUpdateAsync(stack);
                    var controller = new Controller
                    {
                        Id = Guid.NewGuid(),
                        BoundRate = 115200,
                        FirmwareVersion = 101,
                        PortName = "/dev/fake_port",
                        SlaveId = stack.Number,
                        HardwareVersion = 1,
                        SoftwareVersion = 1,
                        SerialNumber = 1,
                        IsWorking = true
                    };
                    await _controllersDataController.InsertOrUpdateAsync(controller);
                    
                    if (stackNumber == 3)
                    {
                        var masterBoxNumber = 2;

                        // Entries are (Size, Width, OrderBy), with OrderBy taken from the third
                        // item rather than from the box's position.
                        var newRandomSizesForStack = new List<(int, int, int)>()
                        {
                            (4, 4, 1),
                            (6, 4, 2),
                            (2, 4, 3),
                            (2, 4, 4),
                            (2, 4, 5),
                            (2, 4, 6),
                        };
                        
                        var boxNumber = 1;

                        while (boxNumber <= newRandomSizesForStack.Count)
                        {
                            
                            var box = new Box()
                            {
                                Id = Guid.NewGuid(),
                                Deviation = null,
                                Disable = false,
                                Number = boxNumber == masterBoxNumber ? 0 : realBoxNumber,
                                Size = newRandomSizesForStack[boxNumber-1].Item1,
                                Width = newRandomSizesForStack[boxNumber-1].Item2,
                                Status = BoxStatus.Free,
                                Temperature = null,
                                Type = BoxType.Default,
                                DesireTemperature = null,
                                IsMaster = boxNumber == masterBoxNumber,
                                OrderBy = newRandomSizesForStack[boxNumber-1].Item3,
                                StackId = stack.Id,
                                OpenTime = null,
                            };
                            
                            await _boxesDataController.InsertOrUpdateAsync(box);
                            if (boxNumber != masterBoxNumber) realBoxNumber++;

                            // Each box in stack 3 has exactly one lock, and its HardwareId equals
                            // the box's position, master included.
                            var lockItem = new Lock()
                            {
                                Id = Guid.NewGuid(),
                                Disable = false,
                                BoxId = box.Id,
                                ControllerId = controller.Id,
                                HardwareId = boxNumber,
                            };
                            await _locksDataController.InsertOrUpdateAsync(lockItem);
                            boxNumber += 1;
                        }
                    } else if (stackNumber == 5)
                    {                        
                        // Entries are (Size, Width, OrderBy, lock count). Several boxes share an
                        // OrderBy value, as the cells of one row do in the matrix-based generator.
                        var newRandomSizesForStack = new List<(int, int, int, int)>()
                        {
                            (4, 4, 1, 1),
                            (4, 4, 1, 1),
                            (4, 4, 1, 1),
                            (4, 4, 2, 1),
                            (4, 4, 2, 1),
                            (4, 4, 2, 1),
                            (10, 12, 3, 2),
                            
                        };
                        
                        var boxNumber = 1;

                        while (boxNumber <= newRandomSizesForStack.Count)
                        {
                            var box = new Box()
                            {
                                Id = Guid.NewGuid(),
                                Deviation = null,
                                Disable = false,
                                Number = realBoxNumber,
                                Size = newRandomSizesForStack[boxNumber-1].Item1,
                                Width = newRandomSizesForStack[boxNumber-1].Item2,
                                Status = BoxStatus.Free,
                                Temperature = null,
                                Type = BoxType.Default,
                                DesireTemperature = null,
                                IsMaster = false,
                                OrderBy = newRandomSizesForStack[boxNumber-1].Item3,
                                StackId = stack.Id,
                                OpenTime = null,
                            };
                            await _boxesDataController.InsertOrUpdateAsync(box);
                            realBoxNumber++;
                            
                            // HardwareId is position plus lock index. The last box, at position 7,
                            // gets two locks with ids 7 and 8. Because it is the last box, these
                            // do not collide with any other box's id.
                            for (var i = 0; i < newRandomSizesForStack[boxNumber-1].Item4; i++)
                            {
                                var lockItem = new Lock()
                                {
                                    Id = Guid.NewGuid(),
                                    Disable = false,
                                    BoxId = box.Id,
                                    ControllerId = controller.Id,
                                    HardwareId = boxNumber+i,
                                };
                                await _locksDataController.InsertOrUpdateAsync(lockItem);
                            }
                            boxNumber += 1;
                        }
                    }
                    else
                    {                        
                        // Same tuple layout as stack 5, with ten boxes. The last box, at position
                        // 10, has two locks with hardware ids 10 and 11.
                        var newRandomSizesForStack = new List<(int, int, int, int)>()
                        {
                            (4, 4, 1, 1),
                            (4, 4, 1, 1),
                            (4, 4, 1, 1),
                            (2, 4, 2, 1),
                            (2, 4, 2, 1),
                            (2, 4, 2, 1),
                            (2, 4, 3, 1),
                            (2, 4, 3, 1),
                            (2, 4, 3, 1),
                            (10, 12, 4, 2),
                            
                        };
                        
                        var boxNumber = 1;

                        while (boxNumber <= newRandomSizesForStack.Count)
                        {
                            var box = new Box()
                            {
                                Id = Guid.NewGuid(),
                                Deviation = null,
                                Disable = false,
                                Number = realBoxNumber,
                                Size = newRandomSizesForStack[boxNumber-1].Item1,
                                Width = newRandomSizesForStack[boxNumber-1].Item2,
                                Status = BoxStatus.Free,
                                Temperature = null,
                                Type = BoxType.Default,
                                DesireTemperature = null,
                                IsMaster = false,
                                OrderBy = newRandomSizesForStack[boxNumber-1].Item3,
                                StackId = stack.Id,
                                OpenTime = null,
                            };
                            await _boxesDataController.InsertOrUpdateAsync(box);
                            realBoxNumber++;
                            
                            for (var i = 0; i < newRandomSizesForStack[boxNumber-1].Item4; i++)
                            {
                                var lockItem = new Lock()
                                {
                                    Id = Guid.NewGuid(),
                                    Disable = false,
                                    BoxId = box.Id,
                                    ControllerId = controller.Id,
                                    HardwareId = boxNumber+i,
                                };
                                await _locksDataController.InsertOrUpdateAsync(lockItem);
                            }
                            boxNumber += 1;
                        }
                    }

                    // Every stack in the fixed layout gets an enabled light with zero range, as in
                    // the random generators.
                    await _stackLightDataController.InsertOrUpdateAsync(new StackLightModel()
                    {
                        Id = Guid.NewGuid(),
                        Enabled = true,
                        StartRange = 0,
                        EndRange = 0,
                        StackId = stack.Id
                    });

                    stackNumber += 1;
                }

                return true;
               
            } catch (Exception ex)
            {
                Logger.Here().Error(ex, ex.Message);
                throw;
            }
        }
        
    }
}
