/*
 * Exercises the parcel-locker settings service by key and by id. NewSetting gives every setting a
 * fresh random key, so key lookups cannot hit rows left by other tests in the shared database. The
 * key test also checks that SetDefaultValuesIfNotExist writes only for missing keys. The id test
 * ends by clearing every setting.
 */
using IxdaFen.BasicStructure.Entities;
using IxdaFen.BasicStructure.Interfaces;

namespace IxdaFen.BasicStructure.Tests;

[Collection(LockerCollection.Name)]
public class SettingsTests(LockerFixture fixture)
{
    /// <summary>
    /// Defaults to disabled with order 1; Id and Key are new on every call, so two settings share a
    /// key only when a caller overwrites it.
    /// </summary>
    private static ParcelLockerSettings NewSetting(string value, bool enabled = false, int order = 1) => new()
    {
        Id = Guid.NewGuid(), Key = $"TestSetting-{Guid.NewGuid():N}", ValueType = "String", Value = value, Enabled = enabled, Order = order
    };

    [Fact]
    public async Task SettingIsReadAndUpdatedByKeyAndDefaultsOnlyFillMissingKeys()
    {
        var service = fixture.Get<IParcelLockerSettingsService>();
        var setting = NewSetting("first", order: 7);
        Assert.True(await service.Create(setting));

        var read = await service.GetByKey(setting.Key);
        Assert.Equal((setting.Id, "String", "first", false, 7), (read.Id, read.ValueType, read.Value, read.Enabled, read.Order));
        // GetOptionsByKey returns just the stored Value string.
        Assert.Equal("first", await service.GetOptionsByKey(setting.Key));

        // This changes value type and value, and the next call changes the enabled flag; the
        // combined method below changes all three in one call.
        Assert.True(await service.UpdateOptionsByKey(setting.Key, "Json", "{\"a\":1}"));
        Assert.True(await service.UpdateEnabledStatusByKey(setting.Key, true));
        read = await service.GetByKey(setting.Key);
        Assert.Equal(("Json", "{\"a\":1}", true), (read.ValueType, read.Value, read.Enabled));

        Assert.True(await service.UpdateOptionsAndEnableStatusByKey(setting.Key, "Text", "third", false));
        read = await service.GetByKey(setting.Key);
        Assert.Equal(("Text", "third", false), (read.ValueType, read.Value, read.Enabled));

        // a default for an existing key leaves the stored row alone
        var existingDefault = NewSetting("default", enabled: true);
        // Same key but a different Id, value and enabled flag; the read below expects the original
        // Id and values, so the default must be skipped, not merged.
        existingDefault.Key = setting.Key;
        Assert.True(await service.SetDefaultValuesIfNotExist(existingDefault));
        // Assert.Single also proves no second row was added under that key.
        read = Assert.Single(await service.GetAll(), s => s.Key == setting.Key);
        Assert.Equal((setting.Id, "third", false), (read.Id, read.Value, read.Enabled));

        // a default for a missing key is created
        var missingDefault = NewSetting("default", enabled: true, order: 3);
        Assert.True(await service.SetDefaultValuesIfNotExist(missingDefault));
        read = await service.GetByKey(missingDefault.Key);
        Assert.Equal((missingDefault.Id, "default", true, 3), (read.Id, read.Value, read.Enabled, read.Order));
    }

    [Fact]
    public async Task SettingsAreReadUpdatedAndDeletedById()
    {
        var service = fixture.Get<IParcelLockerSettingsService>();
        var kept = NewSetting("kept");
        var changed = NewSetting("before");
        Assert.True(await service.Create(kept));
        Assert.True(await service.Create(changed));

        Assert.Equal("before", (await service.GetById(changed.Id)).Value);
        var all = await service.GetAll();
        Assert.Contains(all, s => s.Id == kept.Id);
        Assert.Contains(all, s => s.Id == changed.Id);

        // Update by id also rewrites the key, so here the row is found by Id, not Key.
        changed.Key = $"TestSetting-{Guid.NewGuid():N}";
        changed.ValueType = "Json";
        changed.Value = "after";
        changed.Order = 5;
        Assert.True(await service.Update(changed));
        var read = await service.GetById(changed.Id);
        Assert.Equal((changed.Key, "Json", "after", 5, false), (read.Key, read.ValueType, read.Value, read.Order, read.Enabled));

        Assert.True(await service.UpdateEnabledStatusById(changed.Id, true));
        Assert.True((await service.GetById(changed.Id)).Enabled);
        // Enabling by id changes only that row.
        Assert.False((await service.GetById(kept.Id)).Enabled);

        Assert.True(await service.Delete(changed.Id));
        Assert.Null(await service.GetById(changed.Id));
        Assert.NotNull(await service.GetById(kept.Id));

        // RemoveAll is passed one id, yet the table is empty afterwards, so it clears every
        // setting.
        Assert.True(await service.RemoveAll(kept.Id));
        Assert.Empty(await service.GetAll());
    }
}
