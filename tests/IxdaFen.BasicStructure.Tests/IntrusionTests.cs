/*
 * Covers the two intrusion services against the shared database: creation and reads, the upsert by
 * lock, status changes for one box or for all rows, and the sync flag. Each test builds its rows
 * with NewIntrusion, so ids are random and tests do not collide. The for-all updates, however,
 * touch every stored intrusion, including rows left by other tests.
 */
using IxdaFen.BasicStructure.DataAccess.Controller;
using IxdaFen.BasicStructure.Entities;
using IxdaFen.BasicStructure.Enums;
using IxdaFen.BasicStructure.Interfaces;

namespace IxdaFen.BasicStructure.Tests;

[Collection(LockerCollection.Name)]
public class IntrusionTests(LockerFixture fixture)
{
    /// <summary>
    /// Sets every field the tests compare and always starts the status at New; a fresh guid is used
    /// when boxId is null.
    /// </summary>
    private static IntrusionInfo NewIntrusion(Guid? boxId = null) => new()
    {
        Id = Guid.NewGuid(), BoxId = boxId ?? Guid.NewGuid(), LockId = Guid.NewGuid(), Status = IntrusionStatus.New,
        DateTime = DateTime.UtcNow, CreatedAt = DateTime.UtcNow, UpdatedAt = DateTime.UtcNow
    };

    [Fact]
    public async Task CreatedIntrusionIsReadAndASecondReportOfItsLockUpdatesIt()
    {
        var service = fixture.Get<IIntrusionInfoService>();
        var created = NewIntrusion();
        Assert.True(await service.Create(created));
        var read = await service.GetById(created.Id);
        // IsSync is expected to be false on a new row even though NewIntrusion never sets it.
        Assert.Equal((created.BoxId, created.LockId, IntrusionStatus.New, false), (read.BoxId, read.LockId, read.Status, read.IsSync));
        Assert.Contains(await service.GetAll(), i => i.Id == created.Id);

        var byLock = NewIntrusion();
        // No row has this lock yet, so the call inserts byLock.
        Assert.True(await service.CreateOrUpdateByLockAsync(byLock));
        var again = NewIntrusion();
        again.LockId = byLock.LockId;
        again.Status = IntrusionStatus.InProcessOfChecking;
        again.CheckedByUser = Guid.NewGuid();
        // Same LockId as byLock, so this call updates that row instead of adding one.
        Assert.True(await service.CreateOrUpdateByLockAsync(again));

        var stored = Assert.Single(await service.GetAll(), i => i.LockId == byLock.LockId);
        // The stored row keeps the first Id, while box, status and checking user come from the
        // second report. again.Id is never stored, as the null read below shows.
        Assert.Equal(byLock.Id, stored.Id);
        Assert.Equal((again.BoxId, IntrusionStatus.InProcessOfChecking, again.CheckedByUser),
            (stored.BoxId, stored.Status, stored.CheckedByUser));
        Assert.Null(await service.GetById(again.Id));
    }

    [Fact]
    public async Task IntrusionStatusIsSetForItsBoxAndForAll()
    {
        var service = fixture.Get<IIntrusionInfoService>();
        var first = NewIntrusion();
        var second = NewIntrusion();
        Assert.True(await service.Create(first));
        Assert.True(await service.Create(second));

        // Only the intrusion whose BoxId matches changes; second has its own random box and must
        // stay New.
        Assert.True(await service.UpdateIntrusionStatus(first.BoxId, IntrusionStatus.InProcessOfChecking));
        Assert.Equal(IntrusionStatus.InProcessOfChecking, (await service.GetById(first.Id)).Status);
        Assert.Equal(IntrusionStatus.New, (await service.GetById(second.Id)).Status);
        var updatedAt = await fixture.Get<ISqLiteRepository>().GetOneAsync<string>(
            "SELECT UpdatedAt FROM Intrusions WHERE Id = @Id", new { Id = first.Id.ToString() });
        // UpdatedAt is read as raw text, and the pattern requires it to begin with four digits,
        // then two, then two, separated by dashes.
        Assert.Matches(@"^\d{4}-\d\d-\d\d", updatedAt); // the sortable form the creation stores

        Assert.True(await service.UpdateIntrusionStatusForAll(IntrusionStatus.Checked));
        // Checks every stored intrusion, not only the two created here, since the update covers
        // all rows.
        Assert.All(await service.GetAll(), i => Assert.Equal(IntrusionStatus.Checked, i.Status));

        var userId = Guid.NewGuid();
        // The overload with a user id also writes that id to CheckedByUser on each row.
        Assert.True(await service.UpdateIntrusionStatusForAll(IntrusionStatus.New, userId));
        Assert.All(await service.GetAll(), i => Assert.Equal((IntrusionStatus.New, userId), (i.Status, i.CheckedByUser)));
    }

    [Fact]
    public async Task SyncedIntrusionsLeaveTheNotSyncedListAndDeletedOnesAreGone()
    {
        var service = fixture.Get<IIntrusionInfoService>();
        var first = NewIntrusion();
        var second = NewIntrusion();
        Assert.True(await service.Create(first));
        Assert.True(await service.Create(second));
        // A new intrusion starts out not synced, so both appear.
        var notSynced = await service.GetAllNotSync();
        Assert.Contains(notSynced, i => i.Id == first.Id);
        Assert.Contains(notSynced, i => i.Id == second.Id);

        Assert.True(await service.SetSyncStatus(first.Id, true));
        Assert.True((await service.GetById(first.Id)).IsSync);
        notSynced = await service.GetAllNotSync();
        Assert.DoesNotContain(notSynced, i => i.Id == first.Id);
        Assert.Contains(notSynced, i => i.Id == second.Id);

        // After SetSyncForAll no row in the table may remain unsynced, whatever other tests
        // stored.
        Assert.True(await service.SetSyncForAll());
        Assert.Empty(await service.GetAllNotSync());

        Assert.True(await service.Delete(first.Id));
        Assert.Null(await service.GetById(first.Id));
        Assert.DoesNotContain(await service.GetAll(), i => i.Id == first.Id);
        // Deleting first must leave second in place.
        Assert.NotNull(await service.GetById(second.Id));
    }

    [Fact]
    public async Task OlderIntrusionServiceCreatesUpdatesSyncsAndDeletes()
    {
        // The older interface is driven through the same steps, with MarkAsSync in place of
        // SetSyncStatus.
        var service = fixture.Get<IIntrusionService>();
        var intrusion = NewIntrusion();
        Assert.True(await service.Create(intrusion));
        Assert.Contains(await service.GetAllNotSync(), i => i.Id == intrusion.Id);

        Assert.True(await service.UpdateIntrusionStatus(intrusion.BoxId, IntrusionStatus.Checked));
        Assert.True(await service.MarkAsSync(intrusion.Id, true));
        var read = await service.GetById(intrusion.Id);
        Assert.Equal((IntrusionStatus.Checked, true), (read.Status, read.IsSync));
        Assert.DoesNotContain(await service.GetAllNotSync(), i => i.Id == intrusion.Id);

        Assert.True(await service.Delete(intrusion.Id));
        Assert.Null(await service.GetById(intrusion.Id));
    }
}
