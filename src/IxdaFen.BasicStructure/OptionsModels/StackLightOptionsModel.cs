/*
 * Adds an optional SlaveId, maximum LED counts for the left and right sides, and a port string.
 */
namespace IxdaFen.BasicStructure.OptionsModels
{
    public class StackLightOptionsModel : AdvancedSettingsStatusModel
    {
        public int? SlaveId { get; set; }

        public int MaxLeftLedCount { get; set; }

        public int MaxRightLedCount { get; set; }

        public string Port { get; set; }
    }
}
