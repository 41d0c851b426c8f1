/*
 * Checks the controllers service against simulated lock controllers from the shared LockerFixture.
 * Each test takes a new port and configures a cabinet on it. It then changes which devices answer
 * with WriteDevices, which drives status changes and data refresh. AssertReportedNotWorking is the
 * common wait: it hooks the lock service's not-working callback, makes the device go silent and
 * waits for that controller's id.
 */
using IxdaFen.BasicStructure.DataAccess.Controller;
using IxdaFen.BasicStructure.Interfaces;
using static IxdaFen.BasicStructure.Tests.LockerFixture;

namespace IxdaFen.BasicStructure.Tests;

[Collection(LockerCollection.Name)]
public class ControllerTests(LockerFixture fixture)
{
    /// <summary>
    /// Resolved from the fixture on every access rather than kept in a field.
    /// </summary>
    private IControllersService ControllersService => fixture.Get<IControllersService>();

    [Fact]
    public async Task ControllerIsFoundAndItsWorkingStatusChanged()
    {
        var port = NewPort();
        await fixture.ConfigureCabinet(port, LockController(port, 1, 1), LockController(port, 2, 1));
        // Sorting by SlaveId makes the index stable: controllers[1] is the one configured with
        // slave id 2.
        var controllers = (await ControllersService.GetAll()).OrderBy(c => c.SlaveId).ToList();

        Assert.Equal(2, (await ControllersService.GetById(controllers[1].Id)).SlaveId);
        Assert.True(await ControllersService.ChangeControllerWorkingStatus(controllers[1].Id, false));
        Assert.False((await ControllersService.GetById(controllers[1].Id)).IsWorking);
        // Neither the empty id nor a random id matches a row, so the change is expected to report
        // false.
        Assert.False(await ControllersService.ChangeControllerWorkingStatus(Guid.Empty, true));
        Assert.False(await ControllersService.ChangeControllerWorkingStatus(Guid.NewGuid(), true));
    }

    [Fact]
    public async Task ControllersDataIsRefreshedFromTheDevicesKeepingTheProtocol()
    {
        var port = NewPort();
        await fixture.ConfigureCabinet(port, LockController(port, 1, 1, serialNumber: 10), LockController(port, 2, 1));
        // Slave 1 now answers with new firmware, serial, hardware and software values, while slave
        // 2 answers as before.
        fixture.WriteDevices(LockController(port, 1, 1, FreshBoxControllerType, serialNumber: 20, hardwareVersion: 2, softwareVersion: 3), LockController(port, 2, 1));

        Assert.True(await ControllersService.UpdateControllersData());

        var controller = (await ControllersService.GetAll()).Single(c => c.SlaveId == 1);
        // The four refreshed fields take the device's new values, while CommunicationProtocol is
        // expected to stay 1.
        Assert.Equal((FreshBoxControllerType, 20UL, 2, 3, 1),
            (controller.FirmwareVersion, controller.SerialNumber, controller.HardwareVersion, controller.SoftwareVersion, controller.CommunicationProtocol));

        fixture.WriteDevices(LockController(port, 1, 1, FreshBoxControllerType, serialNumber: 20, hardwareVersion: 2, softwareVersion: 3)); // slave 2 no longer answers
        // With one configured controller silent, the refresh returns false.
        Assert.False(await ControllersService.UpdateControllersData());

        // the status listener runs again: slave 1 that stops answering is reported
        await AssertReportedNotWorking(controller.Id, () => fixture.WriteDevices());
    }

    [Fact]
    public async Task ListenedControllerThatStopsAnsweringIsReportedNotWorking()
    {
        var controllersService = ControllersService; // it listens from its creation
        var port = NewPort();
        await fixture.ConfigureCabinet(port, LockController(port, 1, 1), LockController(port, 2, 1));
        var silent = (await controllersService.GetAll()).Single(c => c.SlaveId == 2);

        // a reconfiguration that fails while removing the old structure listens again
        var repository = fixture.Get<ISqLiteRepository>();
        await repository.ExecuteNonQueryAsync("ALTER TABLE BoxesLight RENAME TO BoxesLightAway");
        try
        {
            Assert.False(await fixture.Get<ILockerConfiguratorService>().AutoConfigurationAndCreateBoxes(port));
        }
        finally
        {
            // Restored in finally so that later tests in the shared collection still find the
            // table, even when the assertion above fails.
            await repository.ExecuteNonQueryAsync("ALTER TABLE BoxesLightAway RENAME TO BoxesLight");
        }

        await AssertReportedNotWorking(silent.Id, () => fixture.WriteDevices(LockController(port, 1, 1)));
    }

    /// <summary>Makes the controller stop answering and waits until the lock service is told it does not work.</summary>
    private async Task AssertReportedNotWorking(Guid controllerId, Action stopAnswering)
    {
        var lockService = fixture.Get<ILockService>();
        // TrySetResult rather than SetResult, because the callback may fire more than once for the
        // same id.
        var reported = new TaskCompletionSource();
        lockService.OnControllerNotWorks = id =>
        {
            if (id == controllerId)
                reported.TrySetResult();
        };
        try
        {
            stopAnswering();

            // WhenAny returns whichever task ends first, so Assert.Same fails when the 5000 ms
            // delay wins, that is, when no report arrives within five seconds.
            Assert.Same(reported.Task, await Task.WhenAny(reported.Task, Task.Delay(5000)));
        }
        finally
        {
            // Cleared so the handler, which captures this test's id, does not stay on the lock
            // service that other tests share.
            lockService.OnControllerNotWorks = null;
        }
    }
}
