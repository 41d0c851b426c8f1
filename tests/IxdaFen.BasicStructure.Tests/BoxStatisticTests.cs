/*
 * Checks that client statistics add up per box: two uses on one box today become a count of 2 and
 * 12 minutes, read back together with the box and stack numbers, and a row written directly to the
 * table for yesterday is summed into the per-box result.
 */
using IxdaFen.BasicStructure.DataAccess.Controller;
using IxdaFen.BasicStructure.Entities;
using IxdaFen.BasicStructure.Interfaces;

namespace IxdaFen.BasicStructure.Tests;

[Collection(LockerCollection.Name)]
public class BoxStatisticTests(LockerFixture fixture)
{
    [Fact]
    public async Task UsesAreCountedPerBoxAndDayWithTheirMinutes()
    {
        var stackId = Guid.NewGuid();
        var boxId = Guid.NewGuid();
        // The stack and box are stored first so the statistic can report their numbers, 41 and 17.
        Assert.True(await fixture.Get<IStackService>().Create(new StackBase { Id = stackId, Number = 41, OrderBy = 1, Options = "{}" }));
        Assert.True(await fixture.Get<IBoxService>().Create(new Box { Id = boxId, Number = 17, StackId = stackId, Size = 1, Width = 4 }));
        var service = fixture.Get<IBoxClientStatisticService>();

        Assert.True(await service.SetBoxStatistic(boxId, 5));
        // Same box and same day, so the two calls give one row: 2 uses, 5 + 7 = 12 minutes.
        Assert.True(await service.SetBoxStatistic(boxId, 7));

        var statistic = await service.GetStatisticsByBoxId(boxId);
        Assert.NotNull(statistic);
        Assert.Equal((boxId, DateTime.Today, 2, 12), (statistic.BoxId, statistic.Date, statistic.QuantityOfUse, statistic.TotalTime));
        Assert.Equal((17, 41), (statistic.BoxNumber, statistic.StackNumber));
        var fromAll = Assert.Single(await service.GetStatisticsAll(), s => s.BoxId == boxId);
        Assert.Equal((statistic.Id, 2, 12, 17, 41), (fromAll.Id, fromAll.QuantityOfUse, fromAll.TotalTime, fromAll.BoxNumber, fromAll.StackNumber));

        // Written straight to the table with yesterday's date, past the service, to give the box a
        // second day.
        await fixture.Get<ISqLiteRepository>().ExecuteNonQueryAsync(
            "INSERT INTO BoxClientStatistic (Id, BoxId, Date, QuantityOfUse, TotalTime) VALUES (@Id, @BoxId, @Date, 3, 4)",
            new { Id = Guid.NewGuid().ToString(), BoxId = boxId.ToString(), Date = DateTime.Today.AddDays(-1).ToString() });
        statistic = await service.GetStatisticsByBoxId(boxId);
        // Today's 2 uses and 12 minutes plus yesterday's 3 and 4 give 5 and 16.
        Assert.Equal((5, 16), (statistic.QuantityOfUse, statistic.TotalTime)); // the uses of every day

        // An empty box id is refused on write and gives null on read.
        Assert.False(await service.SetBoxStatistic(Guid.Empty, 3));
        Assert.Null(await service.GetStatisticsByBoxId(Guid.Empty));
    }
}
