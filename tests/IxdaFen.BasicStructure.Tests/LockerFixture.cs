using System.Text.Json;
using IxdaFen.BasicStructure;
using IxdaFen.BasicStructure.Entities;
using IxdaFen.BasicStructure.Interfaces;
using Microsoft.Extensions.DependencyInjection;
using Mint.Hardware.Locks;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IxdaFen.BasicStructure.Tests;

/// <summary>
/// One provider built as a host program builds it (AddDataAccess), over the library's SQLite file
/// and the Mint.Hardware stand-in, whose device file the tests write.
/// </summary>
public sealed class LockerFixture : IDisposable
{
    /// <summary>
    /// Controller type codes written into the device file; the lock code is the default type for
    /// LockController.
    /// </summary>
    public const int LockControllerType = 2;
    public const int FreshBoxControllerType = 3;
    public const int ProximitySensorControllerType = 1;

    public LockerFixture()
    {
        // A fresh file name for each fixture, so runs never share a device list; the variable is
        // set before the provider is built from it.
        DevicesFile = Path.Combine(Path.GetTempPath(), $"mint-devices-{Guid.NewGuid():N}.json");
        Environment.SetEnvironmentVariable("MINT_HARDWARE_DEVICES", DevicesFile);
        Provider = new ServiceCollection().AddDataAccess().BuildServiceProvider();
    }

    public string DevicesFile { get; }

    public ServiceProvider Provider { get; }

    public T Get<T>() where T : notnull => Provider.GetRequiredService<T>();

    /// <summary>A port name no other test uses, so the stand-in's lock states start closed.</summary>
    public static string NewPort() => $"/dev/ttyTEST{Guid.NewGuid():N}";

    public static object LockController(string port, int slaveId, int locks, int type = LockControllerType,
        int baudRate = 115200, ulong serialNumber = 1000, int hardwareVersion = 1, int softwareVersion = 1) =>
        new { port, slaveId, type, baudRate, hardwareVersion, softwareVersion, serialNumber, locks };

    public static object SensorController(string port, int slaveId, int sensors, params int[] detected) =>
        new { port, slaveId, type = ProximitySensorControllerType, sensors, detected };

    public void WriteDevices(params object[] devices) => File.WriteAllText(DevicesFile, JsonSerializer.Serialize(devices));

    /// <summary>Writes the devices and configures the cabinet from the port as a host program does.</summary>
    /// <returns>the boxes created, by number</returns>
    public async Task<List<Box>> ConfigureCabinet(string port, params object[] devices)
    {
        WriteDevices(devices);
        // A failed auto-configuration stops the calling test here rather than leaving it to check
        // an empty cabinet.
        Assert.True(await Get<ILockerConfiguratorService>().AutoConfigurationAndCreateBoxes(port));
        var boxService = Get<IBoxService>();
        var boxes = new List<Box>();
        // Ordered by Number, so boxes[0] is the lowest-numbered box; each box is re-read through
        // GetById, so callers get what that call returns.
        foreach (var box in (await boxService.GetAll()).OrderBy(b => b.Number))
            boxes.Add((await boxService.GetById(box.Id))!);
        return boxes;
    }

    public void Dispose()
    {
        // The listener is a static instance, not owned by the provider, so disposing the provider
        // alone would not stop it.
        StatusListener.Instance.StopListener();
        Provider.Dispose();
        File.Delete(DevicesFile);
    }
}

/// <summary>
/// Every test class in this collection shares one fixture and so one database, and they run one
/// after another, never in parallel.
/// </summary>
[CollectionDefinition(Name)]
public class LockerCollection : ICollectionFixture<LockerFixture>
{
    public const string Name = "Locker";
}
