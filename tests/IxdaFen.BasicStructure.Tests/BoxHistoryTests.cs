/*
 * Checks the box history service on the shared locker fixture: records are written through both
 * SetBoxInfo overloads, read back per box, in full and by unsynced action, then marked as synced.
 * A second test fills one box past thirty records and expects the oldest to go. Each description
 * ends in a fresh tag, so the GetAll and unsynced reads, which also return rows left by other
 * tests, are filtered down to this run's rows before comparing.
 */
using IxdaFen.BasicStructure.Entities;
using IxdaFen.BasicStructure.Enums;
using IxdaFen.BasicStructure.Interfaces;

namespace IxdaFen.BasicStructure.Tests;

/// <summary>
/// Joins the shared collection, so these tests reuse one fixture and one store with the other test
/// classes and do not run in parallel with them.
/// </summary>
[Collection(LockerCollection.Name)]
public class BoxHistoryTests(LockerFixture fixture)
{
    [Fact]
    public async Task HistoryIsRecordedPerBoxAndReadByActionUntilSynced()
    {
        var service = fixture.Get<IBoxInfoDetailsService>();
        var boxId = Guid.NewGuid();
        var otherBoxId = Guid.NewGuid();
        var userId = Guid.NewGuid();
        // A new tag per run keeps descriptions unique, so rows from other tests never match the
        // filters below.
        var tag = Guid.NewGuid().ToString("N");
        string Mine(string name) => $"{name} {tag}";

        // The parameter overload; the page, parcel number and online flag given here are checked
        // field by field further down.
        Assert.True(await service.SetBoxInfo(boxId, userId, BoxInfoActions.Open, Mine("open"), VisitPageEnum.Courier,
            isSync: false, isOnline: true, parcelItemNumber: "P-1"));
        Assert.True(await service.SetBoxInfo(new BoxInfoDetails
        {
            BoxId = boxId, UserId = userId, Action = BoxInfoActions.Cleaning, Description = Mine("cleaning"), Page = VisitPageEnum.Admin, DateTime = DateTime.Now
        }));
        // Stored with IsSync true, so it appears in the box history but must stay out of every
        // not-synced query.
        Assert.True(await service.SetBoxInfo(new BoxInfoDetails
        {
            BoxId = boxId, UserId = userId, Action = BoxInfoActions.Open, Description = Mine("synced open"), IsSync = true, DateTime = DateTime.Now
        }));
        Assert.True(await service.SetBoxInfo(otherBoxId, userId, BoxInfoActions.Open, Mine("other box open"), VisitPageEnum.Client, false, false));
        // An empty box id is refused, and the GetAll check below confirms no row was written for
        // it.
        Assert.False(await service.SetBoxInfo(Guid.Empty, userId, BoxInfoActions.Open, Mine("no box"), VisitPageEnum.Client, false, false));

        var history = (await service.GetByBoxId(boxId)).ToList();
        // Sorted because the store's return order is not asserted; the other box's record must not
        // appear here.
        Assert.Equal(new[] { Mine("cleaning"), Mine("open"), Mine("synced open") }, history.Select(h => h.Description).Order());
        var open = history.Single(h => h.Description == Mine("open"));
        Assert.Equal((boxId, userId, BoxInfoActions.Open, VisitPageEnum.Courier, "P-1", false, true),
            (open.BoxId, open.UserId, open.Action, open.Page, open.ParcelItemNumber, open.IsSync, open.IsOnline));
        var all = (await service.GetAll()).ToList();
        Assert.Contains(all, h => h.Description == Mine("other box open") && h.BoxId == otherBoxId);
        Assert.DoesNotContain(all, h => h.Description == Mine("no box"));

        async Task<IEnumerable<string>> MineNotSynced(params BoxInfoActions[] actions)
        {
            // Uses the single-action query for one action and the list query otherwise, checks
            // every returned row is unsynced and of a requested action, then keeps only this run's
            // tagged descriptions, sorted.
            var records = (actions.Length == 1
                ? await service.GetByActionNotSync(actions[0])
                : await service.GetByListActionsNotSync(actions.ToList())).ToList();
            Assert.All(records, r => Assert.True(!r.IsSync && actions.Contains(r.Action)));
            return records.Where(r => r.Description?.EndsWith(tag) == true).Select(r => r.Description).Order();
        }

        // Open returns both boxes' unsynced opens but not the synced one; asking for both actions
        // merges the open and cleaning results.
        Assert.Equal(new[] { Mine("open"), Mine("other box open") }, await MineNotSynced(BoxInfoActions.Open));
        Assert.Equal(new[] { Mine("cleaning") }, await MineNotSynced(BoxInfoActions.Cleaning));
        Assert.Equal(new[] { Mine("cleaning"), Mine("open"), Mine("other box open") },
            await MineNotSynced(BoxInfoActions.Open, BoxInfoActions.Cleaning));

        // MarkedAsSync returns false when the batch holds an unknown id, even with a stored record
        // beside it.
        Assert.False(await service.MarkedAsSync(new[] { new BoxInfoDetails { Id = Guid.NewGuid() }, history[0] })); // the first is not stored
        // history is the earlier snapshot, so its IsSync flags are the old ones; passing its two
        // unsynced records leaves every record of this box synced.
        Assert.True(await service.MarkedAsSync(history.Where(h => !h.IsSync)));
        Assert.All(await service.GetByBoxId(boxId), h => Assert.True(h.IsSync));
        // Only the other box's record stays unsynced, since it was never passed to MarkedAsSync.
        Assert.Equal(new[] { Mine("other box open") }, await MineNotSynced(BoxInfoActions.Open, BoxInfoActions.Cleaning));
    }

    [Fact]
    public async Task BoxHistoryKeepsOnlyTheLatestThirtyRecords()
    {
        var service = fixture.Get<IBoxInfoDetailsService>();
        var boxId = Guid.NewGuid();
        // Offsets 0 to 30 days from this start cross the year end, so record 30 is the newest only
        // when the full date, year included, is compared.
        var start = new DateTime(2024, 12, 20, 10, 0, 0); // the records run into the next month and year
        Task<bool> Record(int i) => service.SetBoxInfo(new BoxInfoDetails
        {
            BoxId = boxId, Action = BoxInfoActions.Open, Description = $"record {i}", DateTime = start.AddDays(i)
        });

        // Thirty records fill the history exactly; none is dropped yet.
        for (var i = 0; i < 30; i++)
            Assert.True(await Record(i));
        Assert.Equal(30, (await service.GetByBoxId(boxId)).Count());

        // The thirty-first record pushes out record 0, the one with the oldest date, leaving
        // records 1 through 30.
        Assert.True(await Record(30));
        var descriptions = (await service.GetByBoxId(boxId)).Select(h => h.Description).ToHashSet();
        Assert.Equal(Enumerable.Range(1, 30).Select(i => $"record {i}").ToHashSet(), descriptions);
    }
}
