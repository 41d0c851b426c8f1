/*
 * Builds a service container with AddDataAccess, resolves the configurator, stack and box
 * services, and calls them in order: configuration on the given port, a listing sorted by stack
 * then box number, and an open of the box looked up by number.
 */
using IxdaFen.BasicStructure;
using IxdaFen.BasicStructure.Interfaces;
using Microsoft.Extensions.DependencyInjection;

// What a host program does: configure the cabinet from the devices on a port, list its boxes, open one.
if (args.Length < 2)
{
    Console.WriteLine("Usage: IxdaFen.BasicStructure.Example <port> <box number>");
    return;
}

var port = args[0];
// int.Parse throws on a non-numeric box number; only the argument count is checked above.
var boxNumber = int.Parse(args[1]);

var provider = new ServiceCollection().AddDataAccess().BuildServiceProvider();
var configuratorService = provider.GetRequiredService<ILockerConfiguratorService>();
var stackService = provider.GetRequiredService<IStackService>();
var boxService = provider.GetRequiredService<IBoxService>();

var isConfigured = await configuratorService.AutoConfigurationAndCreateBoxes(port);
Console.WriteLine($"Configured from {port}: {isConfigured}");

foreach (var stack in (await stackService.GetAll()).OrderBy(s => s.Number))
{
    foreach (var box in stack.Boxes.OrderBy(b => b.Number))
        Console.WriteLine($"Box {box.Number}: stack {stack.Number}, lock {string.Join(", ", box.Locks.Select(l => l.HardwareId))}");
}

var boxToOpen = await boxService.GetByNumber(boxNumber);
// When no box has that number, the && skips BoxOpen and false is printed.
var isOpened = boxToOpen != null && await boxService.BoxOpen(boxToOpen.Id);
Console.WriteLine($"Box {boxNumber} opened: {isOpened}");
