/*
 * Checks the proximity-sensor service against a configured two-box cabinet. The test empties the
 * sensor tables, then stores one controller on its own port with three sensors of its own. It
 * reads them back through each lookup the service offers. Sensors 1 and 2 are bound to the two
 * boxes and sensor 3 has no box, so the not-used, by-slave, by-box and barrier-status queries each
 * have a known answer; the listener is then started and stopped.
 */
using IxdaFen.BasicStructure.DataAccess.Controller;
using IxdaFen.BasicStructure.Entities;
using IxdaFen.BasicStructure.Enums;
using IxdaFen.BasicStructure.Interfaces;
using static IxdaFen.BasicStructure.Tests.LockerFixture;

namespace IxdaFen.BasicStructure.Tests;

[Collection(LockerCollection.Name)]
public class ProximitySensorTests(LockerFixture fixture)
{
    [Fact]
    public async Task SensorsAreFoundByBoxWithTheBarrierTheyDetect()
    {
        var lockPort = NewPort();
        var sensorPort = NewPort();
        // The lock controller gives two boxes; the sensor controller, slave 7 on a second port,
        // reports three sensors, of which only sensor 2 detects a barrier.
        var boxes = await fixture.ConfigureCabinet(lockPort, LockController(lockPort, 1, 2), SensorController(sensorPort, 7, 3, detected: 2));
        var controllersData = fixture.Get<ProximitySensorControllersDataController>();
        var sensorsData = fixture.Get<ProximitySensorsDataController>();
        // Both tables are emptied so that the three sensors created below are the only ones the
        // service can return.
        await sensorsData.RemoveAll();
        await controllersData.RemoveAll();
        var controller = new ProximitySensorController { Id = Guid.NewGuid(), SlaveId = 7, PortName = sensorPort, BoundRate = 115200, FirmwareVersion = 1, IsWorking = true };
        Assert.True(await controllersData.CreateAsync(controller));
        // Sensor n goes to box n while that box exists: with two boxes, sensors 1 and 2 get boxes
        // 1 and 2, and sensor 3 gets Guid.Empty, which makes it the single not-used sensor.
        var sensors = Enumerable.Range(1, 3).Select(hardwareId => new ProximitySensor
        {
            Id = Guid.NewGuid(), ControllerId = controller.Id, HardwareId = hardwareId,
            BoxId = hardwareId <= boxes.Count ? boxes[hardwareId - 1].Id : Guid.Empty
        }).ToList();
        foreach (var sensor in sensors)
            Assert.True(await sensorsData.CreateAsync(sensor));
        var service = fixture.Get<IProximitySensorService>();

        Assert.Equal(3, (await service.GetAll()).Count());
        var notUsed = (await service.GetNotUsed()).Single();
        Assert.Equal((3, 7), (notUsed.HardwareId, notUsed.Controller.SlaveId));
        Assert.Equal(new[] { 1, 2, 3 }, (await service.GetBySlaveId(7)).Select(s => s.HardwareId).Order());
        // An unknown slave id yields null, not an empty list.
        Assert.Null(await service.GetBySlaveId(99));
        Assert.Equal(2, (await service.GetById(sensors[1].Id)).HardwareId);
        Assert.Equal(sensors[0].Id, (await service.GetByBoxId(boxes[0].Id)).Id);

        // Barrier state follows the device file: sensor 1 was not listed as detected and sensor 2
        // was, and the box service reports the same flag on the box's sensor.
        Assert.False((await service.GetByBoxIdWithStatuses(boxes[0].Id)).IsDetectedBarrier);
        Assert.True((await service.GetByBoxIdWithStatuses(boxes[1].Id)).IsDetectedBarrier);
        Assert.True((await fixture.Get<IBoxService>().GetById(boxes[1].Id)).ProximitySensor.IsDetectedBarrier);

        Assert.True(await service.ProximitySensorsListener(ListenerAction.Start));
        Assert.True(await service.ProximitySensorsListener(ListenerAction.Stop));
    }
}
