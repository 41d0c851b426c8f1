/*
 * Checks the issue reports service. Both Create overloads must store a report and pass it to the
 * OnIssueReportCreated callback, and the IsSync flag decides which reports GetAllNotSync returns.
 */
using IxdaFen.BasicStructure.Entities;
using IxdaFen.BasicStructure.Enums;
using IxdaFen.BasicStructure.Interfaces;

namespace IxdaFen.BasicStructure.Tests;

[Collection(LockerCollection.Name)]
public class IssueReportTests(LockerFixture fixture)
{
    [Fact]
    public async Task BothCreateFormsStoreTheReportAndAnnounceIt()
    {
        var service = fixture.Get<IIssueReportsService>();
        var announced = new List<IssueReportModel>();
        // Collects every announced report in order; cleared in finally because the fixture and its
        // services are shared across the collection.
        service.OnIssueReportCreated = announced.Add;
        try
        {
            var model = new IssueReportModel
            {
                Type = IssueReportTypeEnum.Lock, LogLevel = IssueLogLevelEnum.Error, Description = $"model {Guid.NewGuid()}", CreatedAt = DateTime.UtcNow
            };
            Assert.True(await service.Create(model));
            // The model was built without an Id, so Create must assign one.
            Assert.NotEqual(Guid.Empty, model.Id);
            var description = $"typed {Guid.NewGuid()}";
            Assert.True(await service.Create(IssueReportTypeEnum.Box, IssueLogLevelEnum.Warning, description));

            // Announcements arrive in creation order, one per Create.
            Assert.Equal(new[] { model.Description, description }, announced.Select(r => r.Description));
            // The typed overload builds its own model, so its Id and defaults are read from the
            // announcement.
            var typed = announced[1];
            Assert.Equal((IssueReportTypeEnum.Box, IssueLogLevelEnum.Warning, false), (typed.Type, typed.LogLevel, typed.IsSync));

            var notSynced = await service.GetAllNotSync();
            var stored = Assert.Single(notSynced, r => r.Id == model.Id);
            Assert.Equal((IssueReportTypeEnum.Lock, IssueLogLevelEnum.Error, model.Description), (stored.Type, stored.LogLevel, stored.Description));
            stored = Assert.Single(notSynced, r => r.Id == typed.Id);
            Assert.Equal((IssueReportTypeEnum.Box, IssueLogLevelEnum.Warning, description), (stored.Type, stored.LogLevel, stored.Description));
        }
        finally
        {
            service.OnIssueReportCreated = null;
        }
    }

    [Fact]
    public async Task ReportsLeaveTheNotSyncedListWhenMarkedSynced()
    {
        var service = fixture.Get<IIssueReportsService>();
        var first = new IssueReportModel { Id = Guid.NewGuid(), Type = IssueReportTypeEnum.System, Description = "first", CreatedAt = DateTime.UtcNow };
        var second = new IssueReportModel { Id = Guid.NewGuid(), Type = IssueReportTypeEnum.System, Description = "second", CreatedAt = DateTime.UtcNow };
        Assert.True(await service.Create(first));
        Assert.True(await service.Create(second));

        // Setting true hides first from the not-synced list, and setting false brings it back.
        Assert.True(await service.SetIsSyncById(first.Id, true));
        var notSynced = await service.GetAllNotSync();
        Assert.DoesNotContain(notSynced, r => r.Id == first.Id);
        Assert.Contains(notSynced, r => r.Id == second.Id);

        Assert.True(await service.SetIsSyncById(first.Id, false));
        Assert.Contains(await service.GetAllNotSync(), r => r.Id == first.Id);

        // SetSyncForAll empties the list of every stored report, including those from other tests.
        Assert.True(await service.SetSyncForAll());
        Assert.Empty(await service.GetAllNotSync());
    }
}
