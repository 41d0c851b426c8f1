/*
 * Adds a port string, a baud rate, a PrinterModelEnum model, and paper width and height as
 * integers with no stated unit.
 */
using IxdaFen.BasicStructure.Enums;

namespace IxdaFen.BasicStructure.OptionsModels
{
    public class PrinterOptionsModel : AdvancedSettingsStatusModel
    {
        public string Port { get; set; }

        public PrinterModelEnum Model { get; set; }

        public int BaudRate { get; set; }

        public int PaperWidth { get; set; }

        public int PaperHeight { get; set; }
    }
}
