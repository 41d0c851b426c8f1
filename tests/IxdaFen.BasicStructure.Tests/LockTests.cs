/*
 * Checks the lock service on simulated controllers in four cases: opening a lock and reading its
 * state, and a lock the controller no longer reports. The others are locks not yet bound to a box
 * and the start of the status listener. LockController takes a slave id and a lock count, and
 * WriteDevices replaces what the devices on a port answer. That lets a test make a lock or a whole
 * controller go silent after configuration.
 */
using IxdaFen.BasicStructure.Entities;
using IxdaFen.BasicStructure.Interfaces;
using static IxdaFen.BasicStructure.Tests.LockerFixture;

namespace IxdaFen.BasicStructure.Tests;

[Collection(LockerCollection.Name)]
public class LockTests(LockerFixture fixture)
{
    private ILockService LockService => fixture.Get<ILockService>();

    [Fact]
    public async Task LockStoredWithItsControllerOpensAndIsReportedOpen()
    {
        var port = NewPort();
        var boxes = await fixture.ConfigureCabinet(port, LockController(port, 1, 3));
        // boxes[1] holds the lock with HardwareId 2, the one the assertion below expects open.
        var lockToOpen = boxes[1].Locks.Single();

        Assert.True(await LockService.Open(lockToOpen.Id));

        var locks = (await LockService.GetAllWithStatuses()).ToList();
        // Only the opened lock reports open, and HardwareIds 1 and 3 stay closed.
        Assert.Equal(new[] { (1, false), (2, true), (3, false) }, locks.OrderBy(l => l.HardwareId).Select(l => (l.HardwareId, l.IsLockOpen)));
        Assert.False(await LockService.Open(Guid.NewGuid(), 1)); // no such lock
    }

    [Fact]
    public async Task LockOnePastTheControllersStatusListIsReportedClosed()
    {
        var port = NewPort();
        var boxes = await fixture.ConfigureCabinet(port, LockController(port, 1, 3));
        fixture.WriteDevices(LockController(port, 1, 2)); // the controller now reports the states of two locks
        var boxService = fixture.Get<IBoxService>();

        var locks = await LockService.GetAllWithStatuses();

        Assert.NotNull(locks);
        // Lock 3 has no entry in the two-state list, so it must read closed rather than fail,
        // through the lock list and both box lookups.
        Assert.False(locks.Single(l => l.HardwareId == 3).IsLockOpen);
        Assert.False((await boxService.GetById(boxes[2].Id)).Locks.Single().IsLockOpen);
        Assert.False((await boxService.GetByNumber(3)).Locks.Single().IsLockOpen);
    }

    [Fact]
    public async Task NotUsedLocksAreListedAndSavedWithTheirBoxAndController()
    {
        var port = NewPort();
        fixture.WriteDevices(LockController(port, 1, 2));
        // Creates controller slave 1 and its two locks with no box, which is why both are listed
        // as not used below.
        Assert.True(await fixture.Get<ILockerConfiguratorService>().ConfigurationBySlaveId(port, 1));
        var stack = new StackBase { Id = Guid.NewGuid(), Number = 1, OrderBy = 1, Options = "{}" };
        Assert.True(await fixture.Get<IStackService>().Create(stack));
        var box = new Box { Id = Guid.NewGuid(), Number = 1, StackId = stack.Id, Size = 1, Width = 4 };
        Assert.True(await fixture.Get<IBoxService>().Create(box));

        var notUsed = (await LockService.GetNotUsedLockList()).OrderBy(l => l.HardwareId).ToList();
        // GetLockList counts both locks, whether bound to a box or not.
        Assert.Equal(2, (await LockService.GetLockList()).Count());
        Assert.Equal(new[] { (1, 1), (2, 1) }, notUsed.Select(l => (l.HardwareId, l.Controller.SlaveId)));

        notUsed[0].BoxId = box.Id;
        // The controller change is saved together with the lock, as the SoftwareVersion 9 read
        // back shows.
        notUsed[0].Controller.SoftwareVersion = 9;
        Assert.True(await LockService.SaveNotUsedLocks(notUsed.Take(1)));

        Assert.Equal(2, (await LockService.GetNotUsedLockList()).Single().HardwareId);
        var saved = await LockService.GetLockById(notUsed[0].Id);
        Assert.Equal((box.Id, 9), (saved.BoxId, saved.Controller.SoftwareVersion));
        Assert.Equal(new[] { 1, 2 }, (await LockService.GetLocksBySlaveId(1)).Select(l => l.HardwareId).Order());
        // An unknown slave id gives null, not an empty list.
        Assert.Null(await LockService.GetLocksBySlaveId(42));
        Assert.Null(await LockService.GetLockById(Guid.NewGuid()));
    }

    [Fact]
    public async Task ListenerStartReportsWorkingAndSilentControllers()
    {
        var port = NewPort();
        await fixture.ConfigureCabinet(port, LockController(port, 1, 1), LockController(port, 2, 1));
        fixture.WriteDevices(LockController(port, 1, 1)); // slave 2 stops answering
        var controllers = (await fixture.Get<IControllersService>().GetAll()).OrderBy(c => c.SlaveId).ToList();
        var working = new List<Guid>();
        var notWorking = new System.Collections.Concurrent.ConcurrentQueue<Guid>(); // the status listener reports from its own thread too
        LockService.OnControllerWorks = working.Add;
        LockService.OnControllerNotWorks = notWorking.Enqueue;
        try
        {
            // The working callback fills a plain list, which is read only after this call has
            // returned.
            Assert.True(await LockService.LockStatusListenerStart());
        }
        finally
        {
            LockService.OnControllerWorks = null;
            LockService.OnControllerNotWorks = null;
        }

        Assert.Equal(new[] { controllers[0].Id }, working);
        Assert.Contains(controllers[1].Id, notWorking);
        Assert.DoesNotContain(controllers[0].Id, notWorking);
        // The listener also stores the silent controller as not working.
        Assert.False((await fixture.Get<IControllersService>().GetById(controllers[1].Id)).IsWorking);
    }
}
