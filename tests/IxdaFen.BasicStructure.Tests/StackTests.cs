/*
 * Tests the stack service over cabinets configured from a freshly written device file, one stack
 * per lock controller and one box per lock. It covers create, update and renumbering, deletion
 * that removes boxes and frees their locks, master-stack lookup, listing with lights, reading and
 * writing back the structure, and fake structure generation. Each test takes new ports from
 * NewPort. The single-stack and empty-box asserts rely on each configuration or generation leaving
 * only the stacks it creates.
 */
using IxdaFen.BasicStructure.DataAccess.Controller;
using IxdaFen.BasicStructure.Entities;
using IxdaFen.BasicStructure.Interfaces;
using static IxdaFen.BasicStructure.Tests.LockerFixture;

namespace IxdaFen.BasicStructure.Tests;

[Collection(LockerCollection.Name)]
public class StackTests(LockerFixture fixture)
{
    /// <summary>
    /// Resolved from the fixture's provider on each use rather than stored.
    /// </summary>
    private IStackService StackService => fixture.Get<IStackService>();

    [Fact]
    public async Task StackIsCreatedUpdatedRenumberedFoundAndDeleted()
    {
        var port = NewPort();
        var boxes = await fixture.ConfigureCabinet(port, LockController(port, 1, 2));
        var stack = new StackBase { Id = Guid.NewGuid(), Number = 50, OrderBy = 5, Type = 2, Description = "new", Options = "{}" };

        Assert.True(await StackService.Create(stack));
        // Creating a stack also creates its stack-light config, which this lookup finds.
        Assert.NotNull(await fixture.Get<IStackLightService>().GetStackLightConfigByStackId(stack.Id));
        stack.Description = "updated";
        Assert.True(await StackService.Update(stack));
        Assert.True(await StackService.UpdateStackNumber(stack.Id, 51));
        var found = await StackService.GetById(stack.Id);
        Assert.Equal(("updated", 51, 2), (found.Description, found.Number, found.Type));
        // Renumbering an id that matches no stack returns false instead of throwing.
        Assert.False(await StackService.UpdateStackNumber(Guid.NewGuid(), 3));

        var cabinetStack = await StackService.GetByBoxId(boxes[0].Id);
        Assert.Equal(boxes[0].StackId, cabinetStack.Id);
        // Deleting the configured stack removes both its boxes and returns both locks to the
        // not-used list.
        Assert.True(await StackService.Delete(cabinetStack.Id));
        Assert.Null(await StackService.GetById(cabinetStack.Id));
        Assert.Empty(await fixture.Get<IBoxService>().GetAll());
        Assert.Equal(2, (await fixture.Get<ILockService>().GetNotUsedLockList()).Count());
    }

    [Fact]
    public async Task MasterStackIsTheStackOfTheMasterBox()
    {
        var port = NewPort();
        // Slave 1 has one lock and slave 2 has two, giving boxes 1 to 3, where boxes 2 and 3 share
        // a stack; marking box 3 master makes that two-box stack the master.
        var boxes = await fixture.ConfigureCabinet(port, LockController(port, 1, 1), LockController(port, 2, 2));
        boxes[2].IsMaster = true;
        Assert.True(await fixture.Get<IBoxService>().Update(boxes[2]));

        var master = await StackService.GetMasterStack();
        Assert.Equal((boxes[2].StackId, 2), (master.Id, master.Boxes.Count));
        Assert.Equal(master.Id, (await StackService.GetMasterStackBase()).Id);
    }

    [Fact]
    public async Task StacksAreListedWithTheirLights()
    {
        var port = NewPort();
        var boxes = await fixture.ConfigureCabinet(port, LockController(port, 1, 1), LockController(port, 2, 2));
        var stackBase = await StackService.GetByBoxId(boxes[0].Id);
        // Only the first stack gets type 3; the second keeps 0, as the expected pairs show.
        stackBase.Type = 3;
        Assert.True(await StackService.Update(stackBase));

        var stacks = (await StackService.GetAllWithLight()).OrderBy(s => s.Number).ToList();

        Assert.Equal(new[] { (1, 3), (2, 0) }, stacks.Select(s => (s.Boxes.Count, s.Type)));
        // Each listed stack carries its own light config and each box its own box light.
        Assert.All(stacks, s => Assert.Equal(s.Id, s.StackLight.StackId));
        Assert.All(stacks.SelectMany(s => s.Boxes), b => Assert.Equal(b.Id, b.BoxLight.BoxId));
    }

    [Fact]
    public async Task StructureIsReadAndWrittenBackWithItsStackTypes()
    {
        var port = NewPort();
        var boxes = await fixture.ConfigureCabinet(port, LockController(port, 1, 2));
        var stackBase = await StackService.GetByBoxId(boxes[0].Id);
        stackBase.Type = 4;
        Assert.True(await StackService.Update(stackBase));

        var structure = (await StackService.GetStructure()).ToList();
        Assert.Equal(4, structure.Single().Type);
        // Writing the unchanged structure back must keep the type 4 set above.
        Assert.True(await StackService.UpdateStructure(structure));

        var stack = (await StackService.GetStructure()).Single();
        Assert.Equal(4, stack.Type);
        // Box n holds the lock with hardware id n from the single controller on the configured
        // port.
        Assert.Equal(new[] { (1, 1), (2, 2) }, stack.Boxes.Select(b => (b.Number, b.Locks.Single().HardwareId)).Order());
        Assert.Equal(port, stack.Boxes[0].Locks.Single().Controller.PortName);

        stack.Description = "rewritten";
        Assert.True(await StackService.Update(stack));
        var rewritten = await StackService.GetById(stack.Id);
        // Updating from the structure's stack keeps exactly one lock on each of the two boxes.
        Assert.Equal(("rewritten", 4, 2), (rewritten.Description, rewritten.Type, rewritten.Boxes.Count(b => b.Locks.Count == 1)));

        // ids stored in upper case: the locks of the stack's boxes are still cleared before they are written back
        await fixture.Get<ISqLiteRepository>().ExecuteNonQueryAsync("UPDATE Boxes SET StackId = upper(StackId); UPDATE Locks SET BoxId = upper(BoxId)");
        stack.Boxes[1].Locks.Clear();
        Assert.True(await StackService.Update(stack));
        Assert.Single(await fixture.Get<ILockService>().GetNotUsedLockList());
    }

    [Fact]
    public async Task FakeStructuresAreGenerated()
    {
        // The hardcoded structure has five stacks of 10, 10, 6, 10 and 7 boxes, 43 in all, with
        // master box 0 in the third stack.
        Assert.True(await StackService.CreateHardcodeFakeStructure());
        var stacks = (await StackService.GetAll()).OrderBy(s => s.Number).ToList();
        Assert.Equal(new[] { 10, 10, 6, 10, 7 }, stacks.Select(s => s.Boxes.Count));
        Assert.Equal(0, stacks[2].Boxes.Single(b => b.IsMaster).Number);
        Assert.Equal(43, (await StackService.GetSimplifiedStructure()).ListBoxes.Count);

        // Three stacks whose box sizes add up to 12 each; the middle stack's master has size 6 and
        // number 0.
        Assert.True(await StackService.CreateFakeStructure(3, new List<int> { 2, 4 }, 12));
        stacks = (await StackService.GetAll()).OrderBy(s => s.Number).ToList();
        Assert.Equal(3, stacks.Count);
        Assert.All(stacks, s => Assert.Equal(12, s.Boxes.Sum(b => b.Size)));
        Assert.Equal((6, 0), (stacks[1].Boxes.Single(b => b.IsMaster).Size, stacks[1].Boxes.Single(b => b.IsMaster).Number));
        // A distinct count equal to the total count means no box number repeats across stacks.
        Assert.Equal(stacks.Sum(s => s.Boxes.Count), stacks.SelectMany(s => s.Boxes).Select(b => b.Number).Distinct().Count());

        Assert.True(await StackService.CreateFakeStructure(2, new List<int> { 2, 4 }, new List<int> { 1, 2 }, 8, 4));
        stacks = (await StackService.GetAll()).OrderBy(s => s.Number).ToList();
        Assert.Equal(2, stacks.Count);
        foreach (var stack in stacks)
        {
            // A row is the set of boxes sharing an OrderBy value: row heights, taken from each
            // row's first box, add up to 8 and widths within a row add up to 4.
            var rows = stack.Boxes.GroupBy(b => b.OrderBy).ToList();
            Assert.Equal(8, rows.Sum(row => row.First().Size));
            Assert.All(rows, row => Assert.Equal(4, row.Sum(b => b.Width)));
            Assert.Equal(stack.Boxes.Count, stack.Boxes.SelectMany(b => b.Locks).Select(l => l.HardwareId).Distinct().Count()); // one lock each
        }
        // In the second stack the master box spans the full width of 4 and is numbered 0.
        Assert.Equal((4, 0), (stacks[1].Boxes.Single(b => b.IsMaster).Width, stacks[1].Boxes.Single(b => b.IsMaster).Number));
    }
}
