using IxdaFen.BasicStructure.Interfaces;

namespace IxdaFen.BasicStructure.Tests;

[Collection(LockerCollection.Name)]
public class ServicesTests(LockerFixture fixture)
{
    [Fact]
    public async Task EveryServiceResolvesAndTheCabinetConfiguresFromThePort()
    {
        foreach (var type in new[]
                 {
                     typeof(IAddressLedStripService), typeof(IBoxClientStatisticService), typeof(IBoxInfoDetailsService),
                     typeof(IBoxLightService), typeof(IBoxService), typeof(IControllersService), typeof(IIntrusionInfoService),
                     typeof(IIntrusionService), typeof(IIssueReportsService), typeof(ILockService), typeof(ILockerConfiguratorService),
                     typeof(IParcelLockerSettingsService), typeof(IProximitySensorService), typeof(IReasonService),
                     typeof(IStackLightService), typeof(IStackService)
                 })
            Assert.NotNull(fixture.Provider.GetService(type));

        var port = LockerFixture.NewPort();
        var boxes = await fixture.ConfigureCabinet(port, LockerFixture.LockController(port, 1, 3));
        Assert.Equal(new[] { 1, 2, 3 }, boxes.Select(b => b.Number));
        Assert.Equal(new[] { 1, 2, 3 }, boxes.Select(b => b.Locks.Single().HardwareId));
    }
}
