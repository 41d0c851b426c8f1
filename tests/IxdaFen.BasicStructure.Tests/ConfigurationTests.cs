/*
 * Tests the locker configurator against simulated controllers: building a cabinet from the
 * controllers that answer on a port, applying a template structure, configuring one slave and then
 * all, reading slave ids and device info, refusing a port where nothing answers, moving every
 * controller to a new port, and regenerating structure ids. A device answers only at its own baud
 * rate and lock reads use the default rate, which several of the assertions depend on.
 */
using IxdaFen.BasicStructure.Entities;
using IxdaFen.BasicStructure.Enums;
using IxdaFen.BasicStructure.Interfaces;
using Mint.Hardware.Devices.Entities;
using static IxdaFen.BasicStructure.Tests.LockerFixture;

namespace IxdaFen.BasicStructure.Tests;

[Collection(LockerCollection.Name)]
public class ConfigurationTests(LockerFixture fixture)
{
    private ILockerConfiguratorService Configurator => fixture.Get<ILockerConfiguratorService>();

    [Fact]
    public async Task CabinetIsBuiltFromTheControllersThatAnswerOnThePort()
    {
        var port = NewPort();
        // Only slaves 1 and 2 are stored, giving five boxes from 3 + 2 locks.
        var boxes = await fixture.ConfigureCabinet(port,
            LockController(port, 1, 3, serialNumber: 11),
            LockController(port, 2, 2, type: FreshBoxControllerType, serialNumber: 12),
            LockController(port, 3, 4, baudRate: 9600)); // answers only at its own rate

        Assert.Contains(port, await Configurator.GetAvailablePorts());
        var controllers = (await fixture.Get<IControllersService>().GetAll()).OrderBy(c => c.SlaveId).ToList();
        // FirmwareVersion holds the device type: 2 for the lock controller and 3 for the fresh-box
        // one, as in DeviceType.
        Assert.Equal(new[] { (1, 2, 11UL), (2, 3, 12UL) }, controllers.Select(c => (c.SlaveId, c.FirmwareVersion, c.SerialNumber)));
        // Protocol 1 is ModbusRTU in CommunicationTypeEnum.
        Assert.All(controllers, c => Assert.Equal((port, 1, true), (c.PortName, c.CommunicationProtocol, c.IsWorking)));

        // Boxes are numbered 1 to 5 across controllers in slave id, then hardware id order, with
        // one lock each.
        Assert.Equal(new[] { 1, 2, 3, 4, 5 }, boxes.Select(b => b.Number));
        Assert.Equal(new[] { (1, 1), (1, 2), (1, 3), (2, 1), (2, 2) },
            boxes.Select(b => (b.Locks.Single().Controller.SlaveId, b.Locks.Single().HardwareId)));
        var stacks = (await fixture.Get<IStackService>().GetAll()).OrderBy(s => s.Number).ToList();
        // One stack per controller, holding as many boxes as that controller has locks.
        Assert.Equal(new[] { (1, 3), (2, 2) }, stacks.Select(s => (s.Number, s.Boxes.Count)));
    }

    [Fact]
    public async Task TemplateStructureIsBuiltWithTheLocksThatAnswer()
    {
        var port = NewPort();
        // Slave 5 answers but no template lock names it, so it is not stored.
        fixture.WriteDevices(LockController(port, 1, 2), LockController(port, 5, 2));
        // Only the slave id is set on this template controller.
        var answering = new Controller { SlaveId = 1 };
        var template = new List<BoxesStack>
        {
            new()
            {
                // Type 3 and OrderBy 2 carry over to the stored stack; stack 8 leaves Type at 0.
                Number = 7, OrderBy = 2, Type = 3, Boxes = new List<Box>
                {
                    new() { Number = 10, Size = 2, Width = 4, OrderBy = 1, Type = BoxType.Fridge, Locks = new List<LockExt> { new() { HardwareId = 2, Controller = answering } } },
                    new() { Number = 11, Size = 1, Width = 4, OrderBy = 2, Locks = new List<LockExt> { new() { HardwareId = 3, Controller = answering } } }
                }
            },
            new()
            {
                Number = 8, OrderBy = 1, Boxes = new List<Box>
                {
                    new() { Number = 12, Size = 1, Width = 4, Locks = new List<LockExt> { new() { HardwareId = 1, Controller = new Controller { SlaveId = 9 } } } }
                }
            }
        };

        // Slave 1 has locks 1 and 2 only, so of the three template locks only hardware id 2 on
        // slave 1 gets bound.
        Assert.True(await Configurator.AutoConfigurationAndCreateBoxes(port, templateStructure: template));

        var stacks = (await fixture.Get<IStackService>().GetAll()).OrderBy(s => s.Number).ToList();
        Assert.Equal(new[] { (7, 3, 2), (8, 0, 1) }, stacks.Select(s => (s.Number, s.Type, s.OrderBy)));
        var boxes = stacks.SelectMany(s => s.Boxes).OrderBy(b => b.Number).ToList();
        // Size and Type come from the template; boxes 11 and 12 set no Type and get
        // BoxType.Default.
        Assert.Equal(new[] { (10, BoxType.Fridge, 2), (11, BoxType.Default, 1), (12, BoxType.Default, 1) }, boxes.Select(b => (b.Number, b.Type, b.Size)));
        Assert.Equal((1, 2), (boxes[0].Locks.Single().Controller.SlaveId, boxes[0].Locks.Single().HardwareId));
        Assert.Empty(boxes[1].Locks); // the controller has no lock 3
        Assert.Empty(boxes[2].Locks); // slave 9 does not answer
        // Only slave 1 is stored: slave 5 answers but is unused by the template, and slave 9 is
        // silent.
        Assert.Equal(new[] { 1 }, (await fixture.Get<IControllersService>().GetAll()).Select(c => c.SlaveId));
    }

    [Fact]
    public async Task ControllersAndLocksAreConfiguredBySlaveIdThenAllAutomatically()
    {
        var port = NewPort();
        var boxes = await fixture.ConfigureCabinet(port, LockController(port, 1, 2), LockController(port, 2, 3));
        var lockService = fixture.Get<ILockService>();

        // Configuring one slave replaces the structure: the boxes built above go, and only slave 2
        // with its three unused locks is left.
        Assert.True(await Configurator.ConfigurationBySlaveId(port, 2));
        Assert.Null(await fixture.Get<IBoxLightService>().GetBoxLightConfigByBoxId(boxes[0].Id)); // box lights go with the boxes
        var controller = (await fixture.Get<IControllersService>().GetAll()).Single();
        Assert.Equal(2, controller.SlaveId);
        Assert.Equal(new[] { 1, 2, 3 }, (await lockService.GetNotUsedLockList()).Select(l => l.HardwareId).Order());

        // AutoConfiguration adds slave 1 back next to the stored slave 2.
        Assert.True(await Configurator.AutoConfiguration(port));
        var controllers = (await fixture.Get<IControllersService>().GetAll()).OrderBy(c => c.SlaveId).ToList();
        Assert.Equal(new[] { 1, 2 }, controllers.Select(c => c.SlaveId));
        // The slave 2 row keeps the id it had before.
        Assert.Equal(controller.Id, controllers[1].Id);
        // Slave 1's two locks plus slave 2's three.
        Assert.Equal(5, (await lockService.GetLockList()).Count()); // the locks of slave 2 are not added twice

        Assert.False(await Configurator.ConfigurationBySlaveId(port, 9)); // slave 9 does not answer

        // Slave 1 sits at the default rate and slave 3 at 9600, so a search at 9600 finds only
        // slave 3.
        fixture.WriteDevices(LockController(port, 1, 2), LockController(port, 3, 1, baudRate: 9600));
        Assert.False(await Configurator.AutoConfiguration(port, 9600)); // its locks are read at the default rate only
    }

    [Fact]
    public async Task DevicesAreReadBySlaveIdAndInfo()
    {
        var port = NewPort();
        fixture.WriteDevices(LockController(port, 3, 2, serialNumber: 33, hardwareVersion: 4, softwareVersion: 5), LockController(port, 4, 1));

        // Without a slave id every answering device is listed, in slave id order.
        Assert.Equal(new byte[] { 3, 4 }, (await Configurator.TryReadSlaveIdController(port)).Select(d => d.SlaveId));
        Assert.Equal((byte)4, (await Configurator.TryReadSlaveIdController(port, 4))?.SlaveId);
        var info = await Configurator.GetInfoModel(port, 3);
        // The type is read from the device, here the plain lock controller.
        Assert.Equal((DeviceType.LockController, 33UL, 4, 5), (info.Type, info.SerialNumber, info.HardwareVersion, info.SoftwareVersion));
    }

    [Fact]
    public async Task NothingIsConfiguredFromAPortWhereNothingAnswers()
    {
        var port = NewPort();
        var silentPort = NewPort();
        await fixture.ConfigureCabinet(port, LockController(port, 1, 2));

        // The failed call still leaves no boxes from the cabinet configured just before, as the
        // next line checks.
        Assert.False(await Configurator.AutoConfigurationAndCreateBoxes(silentPort));

        Assert.Empty(await fixture.Get<IBoxService>().GetAll());
        // Only ports that some device uses are listed.
        Assert.DoesNotContain(silentPort, await Configurator.GetAvailablePorts());
        // Both slave id reads give null, not an empty list, for a port with nothing on it.
        Assert.Null(await Configurator.TryReadSlaveIdController(silentPort));
        Assert.Null(await Configurator.TryReadSlaveIdController(silentPort, 1));
        Assert.Null(await Configurator.GetInfoModel(silentPort, 1));
    }

    [Fact]
    public async Task PortIsChangedForEveryController()
    {
        var port = NewPort();
        await fixture.ConfigureCabinet(port, LockController(port, 1, 1), LockController(port, 2, 1));
        var newPort = NewPort();

        // Only the port name moves; the change succeeds although no device uses the new port.
        Assert.True(await Configurator.ChangeConfigurationPort(newPort));

        Assert.All(await fixture.Get<IControllersService>().GetAll(), c => Assert.Equal(newPort, c.PortName));
    }

    [Fact]
    public async Task StructureIdsAreRegeneratedKeepingTheRelations()
    {
        var port = NewPort();
        await fixture.ConfigureCabinet(port, LockController(port, 1, 2), LockController(port, 2, 1));
        var stackService = fixture.Get<IStackService>();
        var before = (await stackService.GetAllWithLight()).ToList();

        // Every id is replaced while the links between stacks, lights, boxes, locks and
        // controllers are kept.
        Assert.True(await Configurator.RegenerateStructureIds());

        var after = (await stackService.GetAllWithLight()).ToList();
        // Collects the stack, stack light, box, box light, lock and controller ids.
        static IEnumerable<Guid> Ids(IEnumerable<StackLightExt> stacks) => stacks.SelectMany(s =>
            new[] { s.Id, s.StackLight.Id }.Concat(s.Boxes.SelectMany(b =>
                new[] { b.Id, b.BoxLight.Id }.Concat(b.Locks.SelectMany(l => new[] { l.Id, l.ControllerId })))));
        // No old id survives.
        Assert.Empty(Ids(before).Intersect(Ids(after)));
        // Pairs stack and box numbers with slave and hardware id, sorted, so the relations are
        // compared without ids.
        static IEnumerable<(int, int, int, int)> Shape(IEnumerable<StackLightExt> stacks) => stacks.SelectMany(s =>
            s.Boxes.SelectMany(b => b.Locks.Select(l => (s.Number, b.Number, l.Controller.SlaveId, l.HardwareId)))).Order();
        Assert.Equal(Shape(before), Shape(after));
        // Each stack light points at its stack's new id.
        Assert.All(after, s => Assert.Equal(s.Id, s.StackLight.StackId));
    }
}
