/*
 * Checks the LED strip configuration stored per stack and per box. CreateStack makes a stack and
 * its boxes through the regular services, which give each its default light row. The tests then
 * read and change those rows by row id, by owner id and, for a whole stack, through the address
 * LED strip service. They also follow the stack's controller slave id into the box query.
 */
using IxdaFen.BasicStructure.Entities;
using IxdaFen.BasicStructure.Interfaces;

namespace IxdaFen.BasicStructure.Tests;

[Collection(LockerCollection.Name)]
public class LightTests(LockerFixture fixture)
{
    /// <summary>A stack with boxes, made through the services, which give each its light row.</summary>
    private async Task<(Guid StackId, List<Guid> BoxIds)> CreateStack(int boxes)
    {
        var stackId = Guid.NewGuid();
        Assert.True(await fixture.Get<IStackService>().Create(new StackBase { Id = stackId, Number = 50, OrderBy = 1, Options = "{}" }));
        var boxIds = new List<Guid>();
        for (var number = 1; number <= boxes; number++)
        {
            var box = new Box { Id = Guid.NewGuid(), Number = number, StackId = stackId, Size = 1, Width = 4 };
            Assert.True(await fixture.Get<IBoxService>().Create(box));
            boxIds.Add(box.Id);
        }
        return (stackId, boxIds);
    }

    /// <summary>
    /// Box tuple: start, end, LED count, enabled.
    /// </summary>
    private static (int, int, int, bool) Ranges(BoxLightModel light) => (light.StartRange, light.EndRange, light.CountLed, light.Enabled);

    /// <summary>
    /// Stack tuple: controller slave id, start, end, enabled.
    /// </summary>
    private static (int, int, int, bool) Ranges(StackLightModel light) => (light.ControllerSlaveId, light.StartRange, light.EndRange, light.Enabled);

    [Fact]
    public async Task BoxLightIsReadAndUpdatedByIdAndByBoxAndCarriesItsStackController()
    {
        var (stackId, boxIds) = await CreateStack(1);
        var boxId = boxIds[0];
        var service = fixture.Get<IBoxLightService>();

        var light = await service.GetBoxLightConfigByBoxId(boxId);
        Assert.NotNull(light);
        // A new box light starts with an empty range, one LED and enabled.
        Assert.Equal((0, 0, 1, true), Ranges(light));

        light.StartRange = 10;
        light.EndRange = 19;
        light.CountLed = 10;
        light.Enabled = false;
        Assert.True(await service.UpdateBoxLightConfig(light));
        Assert.Equal((10, 19, 10, false), Ranges(await service.GetBoxLightConfigByBoxId(boxId)));

        // Matched by BoxId, so the random Id passed in is ignored, as the kept light.Id below
        // proves.
        Assert.True(await service.UpdateBoxLightConfigByBoxId(new BoxLightModel
        {
            Id = Guid.NewGuid(), BoxId = boxId, StartRange = 20, EndRange = 24, CountLed = 5, Enabled = true
        }));
        var read = await service.GetBoxLightConfigByBoxId(boxId);
        Assert.Equal(light.Id, read.Id);
        Assert.Equal((20, 24, 5, true), Ranges(read));

        var stackLights = fixture.Get<IStackLightService>();
        var stackLight = await stackLights.GetStackLightConfigByStackId(stackId);
        stackLight.ControllerSlaveId = 9;
        Assert.True(await stackLights.UpdateStackLightConfig(stackLight));
        // The box light carries the slave id set on its stack's light, 9 here, while its own
        // ranges stay as last updated.
        var withSlave = await service.GetBoxLightConfigWithControllerSlaveByBoxId(boxId);
        Assert.Equal((light.Id, 9), (withSlave.Id, withSlave.ControllerSlaveId));
        Assert.Equal((20, 24, 5, true), Ranges(withSlave));

        var otherBoxId = Guid.NewGuid();
        // The box id belongs to no stored box, yet the row is still created; Enabled is not set
        // here and reads back true.
        var created = new BoxLightModel(otherBoxId) { StartRange = 30, EndRange = 31, CountLed = 2 };
        Assert.True(await service.CreateBoxLightConfig(created));
        read = await service.GetBoxLightConfigByBoxId(otherBoxId);
        Assert.Equal(created.Id, read.Id);
        Assert.Equal((30, 31, 2, true), Ranges(read));
        // Creating the second row leaves the first box's light untouched.
        Assert.Equal((20, 24, 5, true), Ranges(await service.GetBoxLightConfigByBoxId(boxId)));
    }

    [Fact]
    public async Task StackLightIsReadAndUpdatedByIdAndByStack()
    {
        var (stackId, _) = await CreateStack(0);
        var service = fixture.Get<IStackLightService>();

        var light = await service.GetStackLightConfigByStackId(stackId);
        Assert.NotNull(light);
        // A new stack light starts with slave 0, an empty range and enabled.
        Assert.Equal((0, 0, 0, true), Ranges(light));

        light.ControllerSlaveId = 3;
        light.EndRange = 59;
        light.Enabled = false;
        Assert.True(await service.UpdateStackLightConfig(light));
        Assert.Equal((3, 0, 59, false), Ranges(await service.GetStackLightConfigByStackId(stackId)));

        // Matched by StackId, so the stored Id stays light.Id, as the read below checks.
        Assert.True(await service.UpdateStackLightConfigByStackId(new StackLightModel
        {
            Id = Guid.NewGuid(), StackId = stackId, ControllerSlaveId = 4, StartRange = 60, EndRange = 119, Enabled = true
        }));
        var read = await service.GetStackLightConfigByStackId(stackId);
        Assert.Equal(light.Id, read.Id);
        Assert.Equal((4, 60, 119, true), Ranges(read));

        var otherStackId = Guid.NewGuid();
        var created = new StackLightModel(otherStackId) { ControllerSlaveId = 5, StartRange = 1, EndRange = 2 };
        Assert.True(await service.CreateStackLightConfig(created));
        read = await service.GetStackLightConfigByStackId(otherStackId);
        Assert.Equal(created.Id, read.Id);
        Assert.Equal((5, 1, 2, true), Ranges(read));
        Assert.Equal((4, 60, 119, true), Ranges(await service.GetStackLightConfigByStackId(stackId)));
    }

    [Fact]
    public async Task FullLightConfigurationSavesTheStackAndItsBoxesRanges()
    {
        var (stackId, boxIds) = await CreateStack(2);
        var boxLights = fixture.Get<IBoxLightService>();
        var stackLights = fixture.Get<IStackLightService>();

        var stackLight = await stackLights.GetStackLightConfigByStackId(stackId);
        stackLight.ControllerSlaveId = 2;
        stackLight.EndRange = 29;
        var boxes = new List<SimpleBoxLightExt>();
        for (var i = 0; i < boxIds.Count; i++)
        {
            var boxLight = await boxLights.GetBoxLightConfigByBoxId(boxIds[i]);
            // Each box gets 15 LEDs back to back: box 0 takes 0 to 14 and box 1 takes 15 to 29,
            // ending where the stack's EndRange of 29 ends.
            boxLight.StartRange = i * 15;
            boxLight.EndRange = i * 15 + 14;
            boxLight.CountLed = 15;
            boxes.Add(new SimpleBoxLightExt { Id = boxIds[i], Number = i + 1, BoxLight = boxLight });
        }

        // One call saves the stack light and both box lights nested in it.
        Assert.True(await fixture.Get<IAddressLedStripService>().SaveFullLightConfiguration(new[]
        {
            new SimpleStackLight { Id = stackId, Number = 50, OrderBy = 1, StackLight = stackLight, Boxes = boxes }
        }));

        var savedStack = await stackLights.GetStackLightConfigByStackId(stackId);
        Assert.Equal(stackLight.Id, savedStack.Id);
        Assert.Equal((2, 0, 29, true), Ranges(savedStack));
        Assert.Equal((0, 14, 15, true), Ranges(await boxLights.GetBoxLightConfigByBoxId(boxIds[0])));
        Assert.Equal((15, 29, 15, true), Ranges(await boxLights.GetBoxLightConfigByBoxId(boxIds[1])));
        // The second box now reports the stack's slave id 2 through the joined query.
        Assert.Equal(stackLight.ControllerSlaveId, (await boxLights.GetBoxLightConfigWithControllerSlaveByBoxId(boxIds[1])).ControllerSlaveId);
    }
}
