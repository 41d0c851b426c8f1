/*
 * Resolves each listed service interface from the provider the fixture builds with AddDataAccess
 * and asserts that none comes back null. A registration dropped from AddDataAccess fails here
 * rather than deep inside a behavioural test.
 */
using IxdaFen.BasicStructure.Interfaces;

namespace IxdaFen.BasicStructure.Tests;

[Collection(LockerCollection.Name)]
public class ServicesTests(LockerFixture fixture)
{
    [Fact]
    public void EveryServiceResolvesFromAddDataAccess()
    {
        // GetService returns null for an unregistered type instead of throwing, so Assert.NotNull
        // is what reports it.
        foreach (var type in new[]
                 {
                     typeof(IAddressLedStripService), typeof(IBoxClientStatisticService), typeof(IBoxInfoDetailsService),
                     typeof(IBoxLightService), typeof(IBoxService), typeof(IControllersService), typeof(IIntrusionInfoService),
                     typeof(IIntrusionService), typeof(IIssueReportsService), typeof(ILockService), typeof(ILockerConfiguratorService),
                     typeof(IParcelLockerSettingsService), typeof(IProximitySensorService), typeof(IReasonService),
                     typeof(IStackLightService), typeof(IStackService)
                 })
            Assert.NotNull(fixture.Provider.GetService(type));
    }
}
