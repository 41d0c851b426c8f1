/*
 * Adds one nullable relay number to AdvancedSettingsStatusModel; null leaves it unset.
 */
namespace IxdaFen.BasicStructure.OptionsModels
{
    public class MainLightOptionsModel : AdvancedSettingsStatusModel
    {
        public int? Relay { get; set; }
    }
}
