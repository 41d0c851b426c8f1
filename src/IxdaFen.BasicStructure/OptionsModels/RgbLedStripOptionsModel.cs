/*
 * Adds port and baud rate, two integer type codes for colour model and supported colours, optional
 * power-on and power-off TimeSpan values, an unsigned brightness that cannot go negative, and an
 * RgbColorModel colour.
 */
using System;
using IxdaFen.BasicStructure.Entities;

namespace IxdaFen.BasicStructure.OptionsModels
{
    public class RgbLedStripOptionsModel : AdvancedSettingsStatusModel
    {
        public string Port { get; set; }

        public int BaudRate { get; set; }

        public int TypeColorModel { get; set; }

        public int TypeSupportedColors { get; set; }

        public TimeSpan? PowerOnTime { get; set; }

        public TimeSpan? PowerOffTime { get; set; }

        public uint Brightness { get; set; }

        public RgbColorModel Color { get; set; }
    }
}
