/*
 * Exercises the box service on cabinets built from simulated lock controllers: creating, updating,
 * finding and deleting a box with its lock and light config, keeping the master box out of the
 * lists, disabling boxes with or without their locks, opening a box with the OnLockOpen callback,
 * and sending a target temperature to a fresh-box controller. Each test starts from a port of its
 * own taken from the fixture.
 */
using IxdaFen.BasicStructure.Entities;
using IxdaFen.BasicStructure.Enums;
using IxdaFen.BasicStructure.Interfaces;
using static IxdaFen.BasicStructure.Tests.LockerFixture;

namespace IxdaFen.BasicStructure.Tests;

[Collection(LockerCollection.Name)]
public class BoxTests(LockerFixture fixture)
{
    private IBoxService BoxService => fixture.Get<IBoxService>();

    [Fact]
    public async Task BoxIsCreatedWithItsLockUpdatedFoundAndDeleted()
    {
        var port = NewPort();
        fixture.WriteDevices(LockController(port, 1, 2));
        // Configuring slave 1 alone stores its two locks with no boxes, so both start out unused.
        Assert.True(await fixture.Get<ILockerConfiguratorService>().ConfigurationBySlaveId(port, 1));
        var lockService = fixture.Get<ILockService>();
        var locks = (await lockService.GetNotUsedLockList()).OrderBy(l => l.HardwareId).ToList();
        var stack = new StackBase { Id = Guid.NewGuid(), Number = 1, OrderBy = 1, Options = "{}" };
        Assert.True(await fixture.Get<IStackService>().Create(stack));

        // The box takes lock 1; the update below swaps it for lock 2.
        var box = new Box { Number = 41, StackId = stack.Id, Size = 2, Width = 4, Locks = new List<LockExt> { locks[0] } };
        Assert.True(await BoxService.Create(box));
        var found = await BoxService.GetById(box.Id);
        Assert.Equal((41, 2, 1), (found.Number, found.Size, found.Locks.Single().HardwareId));
        // Creating a box also creates its light config, which Delete removes again further down.
        Assert.NotNull(await fixture.Get<IBoxLightService>().GetBoxLightConfigByBoxId(box.Id));

        box.Size = 3;
        box.Locks = new List<LockExt> { locks[1] };
        // Update replaces the lock list, so lock 2 is then the box's only lock.
        Assert.True(await BoxService.Update(box));
        found = await BoxService.GetByNumber(41);
        Assert.Equal((3, 2), (found.Size, found.Locks.Single().HardwareId));

        Assert.True(await BoxService.UpdateStatus(box.Id, BoxStatus.Busy));
        Assert.Equal(BoxStatus.Busy, (await BoxService.GetById(box.Id)).Status);
        // The overload taking the box object sets the status just as the id overload does.
        Assert.True(await BoxService.UpdateStatus(found, BoxStatus.Reserved));
        Assert.Equal(BoxStatus.Reserved, (await BoxService.GetById(box.Id)).Status);

        Assert.False(await BoxService.Update(new Box { Id = Guid.NewGuid(), Number = 42 })); // a box that is not stored
        Assert.True(await BoxService.Delete(box.Id));
        Assert.Null(await BoxService.GetById(box.Id));
        Assert.Null(await fixture.Get<IBoxLightService>().GetBoxLightConfigByBoxId(box.Id));
        // Deleting the box frees its lock, so both locks of the controller count as unused again.
        Assert.Equal(2, (await lockService.GetNotUsedLockList()).Count());
        Assert.Null(await BoxService.GetById(Guid.Empty));
    }

    [Fact]
    public async Task OneBoxIsMasterAndTheListsLeaveItOut()
    {
        var port = NewPort();
        var boxes = await fixture.ConfigureCabinet(port, LockController(port, 1, 3));
        // Box 1 is made master by an update, not at creation.
        boxes[0].IsMaster = true;
        Assert.True(await BoxService.Update(boxes[0]));

        // Both lists drop the master, leaving boxes 2 and 3.
        Assert.Equal(new[] { 2, 3 }, (await BoxService.GetAllWithoutMaster()).Select(b => b.Number).Order());
        Assert.Equal(new[] { 2, 3 }, (await BoxService.GetAllEnabledAsync()).Select(b => b.Number).Order());

        var newMaster = new Box { Number = 99, StackId = boxes[0].StackId, Size = 1, Width = 4, IsMaster = true };
        // Creating a second master takes the flag from box 1: afterwards only the new box is
        // master.
        Assert.True(await BoxService.Create(newMaster));

        Assert.Equal(new[] { newMaster.Id }, (await BoxService.GetAll()).Where(b => b.IsMaster).Select(b => b.Id));
        Assert.Equal(new[] { 1, 2, 3 }, (await BoxService.GetAllWithoutMaster()).Select(b => b.Number).Order());
        // Box 1 is back in both lists; box 99 is left out of both, being master and having no
        // lock.
        Assert.Equal(new[] { 1, 2, 3 }, (await BoxService.GetAllEnabledAsync()).Select(b => b.Number).Order()); // boxes with a lock
    }

    [Fact]
    public async Task BoxesAreDisabledWithTheirLocksAndEnabledAgain()
    {
        var port = NewPort();
        var boxes = await fixture.ConfigureCabinet(port, LockController(port, 1, 3));

        // SetBoxDisable leaves the box's lock enabled, while SetBoxAndLocksDisable below also
        // disables lock 2; box 3 is untouched.
        Assert.True(await BoxService.SetBoxDisable(boxes[0].Id));
        Assert.True(await BoxService.SetBoxAndLocksDisable(boxes[1].Id));
        Assert.Equal(new[] { 3 }, (await BoxService.GetAllEnabledAsync()).Select(b => b.Number));
        Assert.Equal(new[] { false, true, false }, (await fixture.Get<ILockService>().GetLockList()).OrderBy(l => l.HardwareId).Select(l => l.Disable));

        // Re-enables every box; the lock disabled above is not checked after this.
        Assert.True(await BoxService.SetEnabledAllBoxes());
        Assert.Equal(3, (await BoxService.GetAllEnabledAsync()).Count());

        // Disables every box of the one stack the cabinet was built on.
        Assert.True(await BoxService.SetDisabledBoxesInStack(boxes[0].StackId));
        Assert.Empty(await BoxService.GetAllEnabledAsync());
        Assert.False(await BoxService.SetDisabledBoxesInStack(Guid.NewGuid())); // a stack without boxes
        Assert.False(await BoxService.SetBoxDisable(Guid.Empty));
    }

    [Fact]
    public async Task BoxOpensItsLocksAndRaisesOnLockOpen()
    {
        var port = NewPort();
        var boxes = await fixture.ConfigureCabinet(port, LockController(port, 1, 2));
        var opened = new List<(Guid BoxId, Guid LockId, bool IsOpen)>();
        // The callback is set on a service shared through the fixture, so the finally block clears
        // it before other tests run.
        BoxService.OnLockOpen = (boxId, lockId, isOpen) => opened.Add((boxId, lockId, isOpen));
        try
        {
            // Opening box 2 opens only its own lock and reports it through the callback with true.
            Assert.True(await BoxService.BoxOpen(boxes[1].Id));
            Assert.Equal((boxes[1].Id, boxes[1].Locks[0].Id, true), opened.Single());
            Assert.True((await BoxService.GetById(boxes[1].Id)).Locks.Single().IsLockOpen);
            Assert.False((await BoxService.GetById(boxes[0].Id)).Locks.Single().IsLockOpen);

            fixture.WriteDevices(); // the controller no longer answers
            // With no device answering, opening fails and the callback still fires, this time with
            // false.
            Assert.False(await BoxService.BoxOpen(boxes[0].Id));
            Assert.Equal((boxes[0].Id, boxes[0].Locks[0].Id, false), opened.Last());
            Assert.False(await BoxService.BoxOpen(Guid.Empty));
        }
        finally
        {
            BoxService.OnLockOpen = null;
        }
    }

    [Fact]
    public async Task DesireTemperatureIsSentToAFreshBoxController()
    {
        var port = NewPort();
        // Slave 2 is a fresh-box controller with one lock, so box 2 sits on it and box 1 on the
        // plain controller.
        var boxes = await fixture.ConfigureCabinet(port, LockController(port, 1, 1), LockController(port, 2, 1, type: FreshBoxControllerType));

        Assert.True(await BoxService.SetDesireTemperature(boxes[1].Id, 4.5f));
        // The temperature is also stored on the box.
        Assert.Equal(4.5f, (await BoxService.GetById(boxes[1].Id)).DesireTemperature);
        Assert.False(await BoxService.SetDesireTemperature(boxes[0].Id, 4.5f)); // a plain lock controller does not cool
        // An unknown box id returns false.
        Assert.False(await BoxService.SetDesireTemperature(Guid.NewGuid(), 4.5f));
    }
}
