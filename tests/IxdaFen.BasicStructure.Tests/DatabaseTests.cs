using IxdaFen.BasicStructure.DataAccess.Controller;
using IxdaFen.BasicStructure.Entities;
using IxdaFen.BasicStructure.Enums;
using IxdaFen.BasicStructure.Helpers;
using IxdaFen.BasicStructure.Interfaces;
using Mint.Hardware.Locks;

namespace IxdaFen.BasicStructure.Tests;

[Collection(LockerCollection.Name)]
public class DatabaseTests(LockerFixture fixture)
{
    /// <summary>
    /// Database file in the test output directory; the first test deletes it so validation starts
    /// from nothing.
    /// </summary>
    private static readonly string DbFile = Path.Combine(AppContext.BaseDirectory, "BasicStructure_DBSQLite.db");

    private ISqLiteRepository Repository => fixture.Get<ISqLiteRepository>();

    private async Task<List<string>> TableNames() =>
        (await Repository.GetManyAsync<string>("SELECT name FROM sqlite_master WHERE type = 'table'"))!.ToList();

    private async Task<List<string>> ColumnNames(string table) =>
        (await Repository.GetManyAsync<string>($"SELECT name FROM pragma_table_info('{table}')"))!.ToList();

    [Fact]
    public async Task NewDatabaseIsCreatedOnFirstUseAndKeepsItsDataOnTheNextStart()
    {
        StatusListener.Instance.StopListener();
        File.Delete(DbFile);
        // Cleared so ValidateDb checks the structure again instead of treating it as already
        // checked; each later ValidateDb that must run in full is preceded by the same reset.
        SqLiteRepository.IsCheckedCompliance = false;

        Assert.True(await DbStructureManagement.ValidateDb());

        Assert.True(File.Exists(DbFile));
        // Superset lets the file hold more tables than this list, so only a missing table fails.
        Assert.Superset(new HashSet<string>
        {
            "BoxInfoDetails", "Stacks", "Locks", "Controllers", "Boxes", "BoxClientStatistic", "Intrusions", "ParcelLockerSettings",
            "StacksLight", "BoxesLight", "Reasons", "Versions", "IssueReports", "ProximitySensorControllers", "ProximitySensors"
        }, (await TableNames()).ToHashSet());
        Assert.False(string.IsNullOrEmpty(await Repository.GetOneAsync<string>("SELECT Version FROM Versions")));

        var reason = new Reason { Id = Guid.NewGuid(), Title = "Kept", Type = ReasonType.OpenBox };
        Assert.True(await fixture.Get<IReasonService>().CreateReason(reason));

        SqLiteRepository.IsCheckedCompliance = false; // the program starts again on the same file
        // Validating an existing file must keep its rows, which is why the reason created above is
        // read back afterwards.
        await Repository.ValidateDb();

        Assert.Equal("Kept", (await fixture.Get<IReasonService>().GetById(reason.Id))?.Title);
    }

    [Fact]
    public async Task OlderDatabaseIsMigratedOnStart()
    {
        await Repository.ValidateDb();
        // Rebuilds an older layout with four changes. Settings live in AdvancedSettings instead of
        // ParcelLockerSettings, and there is an extra IntrusionInfo table. Controllers lacks
        // CommunicationProtocol, and IssueReports has an extra ParcelTerminalId column.
        await Repository.ExecuteNonQueryAsync(@"
            DROP TABLE ParcelLockerSettings;
            CREATE TABLE AdvancedSettings (Id TEXT NOT NULL, Name TEXT, Type INTEGER NOT NULL, Enabled INTEGER NOT NULL, Options TEXT);
            INSERT INTO AdvancedSettings VALUES
                ('0c8a7f06-6bd5-4b4e-9f59-1d7b3c1e0a01', 'Fan', 1, 1, '{""Relay"":2}'),
                ('0c8a7f06-6bd5-4b4e-9f59-1d7b3c1e0a13', 'Intrusion', 13, 0, '{}');
            CREATE TABLE IntrusionInfo (Id TEXT);
            ALTER TABLE Controllers DROP COLUMN CommunicationProtocol;
            ALTER TABLE IssueReports ADD COLUMN ParcelTerminalId TEXT;");

        SqLiteRepository.IsCheckedCompliance = false;
        await Repository.ValidateDb();

        var tables = await TableNames();
        Assert.DoesNotContain("AdvancedSettings", tables);
        Assert.DoesNotContain("IntrusionInfo", tables);
        Assert.Contains("CommunicationProtocol", await ColumnNames("Controllers"));
        Assert.DoesNotContain("ParcelTerminalId", await ColumnNames("IssueReports"));

        var settings = fixture.Get<IParcelLockerSettingsService>();
        var fan = await settings.GetByKey("Fan");
        // Each migrated setting is keyed by its old Name. It gets an options model type name,
        // keeps its Options text as Value and takes an Order one above its old Type: Fan had Type
        // 1 and gets Order 2, and Intrusion had 13 and gets 14.
        Assert.Equal(("FanOptionsModel", "{\"Relay\":2}", true, 2), (fan.ValueType, fan.Value, fan.Enabled, fan.Order));
        var intrusion = await settings.GetByKey("Intrusion");
        Assert.Equal(("IntrusionOptionsModel", true, 14), (intrusion.ValueType, intrusion.Enabled, intrusion.Order)); // always enabled
    }

    [Fact]
    public async Task IssueReportPast1000RowsDropsTheOldest()
    {
        await Repository.ExecuteNonQueryAsync(@"
            DELETE FROM IssueReports;
            WITH RECURSIVE N(I) AS (SELECT 1 UNION ALL SELECT I + 1 FROM N WHERE I < 1000)
            INSERT INTO IssueReports (Id, Type, LogLevel, Description, IsSync, CreatedAt)
            SELECT 'old-' || I, 0, 0, 'old', 0, '2000-01-01 00:00:' || printf('%04d', I) FROM N;");

        Assert.True(await fixture.Get<IIssueReportsService>().Create(IssueReportTypeEnum.System, IssueLogLevelEnum.Information, "newest"));

        // One more report makes 1001 rows. A count back at 1000, with old-1 gone and the new row
        // present, shows the oldest row was removed.
        Assert.Equal(1000, await Repository.GetOneAsync<int>("SELECT COUNT(*) FROM IssueReports"));
        Assert.Equal(0, await Repository.GetOneAsync<int>("SELECT COUNT(*) FROM IssueReports WHERE Id = 'old-1'"));
        Assert.Equal(1, await Repository.GetOneAsync<int>("SELECT COUNT(*) FROM IssueReports WHERE Description = 'newest'"));
    }

    [Fact]
    public async Task VacuumReportsThatItRan()
    {
        // The controller is resolved by its class rather than an interface, and VacuumAsync only
        // has to return true.
        Assert.True(await fixture.Get<SystemDataController>().VacuumAsync());
    }
}
