/*
 * Runs one reason through the reason service's lifecycle: it creates a reason, upserts a second
 * one as an insert and then as an update, reads by id, in full and by type, deletes one reason and
 * then deletes all. The second InsertOrUpdate with the same Id changes both title and type. The
 * type filter must therefore follow the stored type, not the type first inserted.
 */
using IxdaFen.BasicStructure.Entities;
using IxdaFen.BasicStructure.Enums;
using IxdaFen.BasicStructure.Interfaces;

namespace IxdaFen.BasicStructure.Tests;

[Collection(LockerCollection.Name)]
public class ReasonTests(LockerFixture fixture)
{
    [Fact]
    public async Task ReasonsAreCreatedUpsertedReadByTypeAndDeleted()
    {
        var service = fixture.Get<IReasonService>();
        var broken = new Reason { Id = Guid.NewGuid(), Title = "Door broken", Type = ReasonType.BrokenBox };
        Assert.True(await service.CreateReason(broken));

        var upserted = new Reason { Id = Guid.NewGuid(), Title = "Client asked", Type = ReasonType.Clients };
        Assert.True(await service.InsertOrUpdate(upserted));
        upserted.Title = "Opened for check";
        upserted.Type = ReasonType.OpenBox;
        Assert.True(await service.InsertOrUpdate(upserted));

        var read = await service.GetById(upserted.Id);
        Assert.Equal(("Opened for check", ReasonType.OpenBox), (read.Title, read.Type));
        var all = await service.GetAll();
        Assert.Single(all, r => r.Id == upserted.Id);
        Assert.Contains(all, r => r.Id == broken.Id && r.Title == "Door broken" && r.Type == ReasonType.BrokenBox);

        var openReasons = (await service.GetAllByType(ReasonType.OpenBox)).ToList();
        Assert.All(openReasons, r => Assert.Equal(ReasonType.OpenBox, r.Type));
        Assert.Contains(openReasons, r => r.Id == upserted.Id);
        // After the upsert moved the reason to OpenBox, it no longer appears under Clients.
        Assert.DoesNotContain(await service.GetAllByType(ReasonType.Clients), r => r.Id == upserted.Id);

        Assert.True(await service.DeleteReason(broken.Id));
        // A deleted id reads back as null while the other reason stays.
        Assert.Null(await service.GetById(broken.Id));
        Assert.NotNull(await service.GetById(upserted.Id));

        // Deleting all leaves the table empty, not just the reasons this test made.
        Assert.True(await service.DeleteAllReasons());
        Assert.Empty(await service.GetAll());
    }
}
