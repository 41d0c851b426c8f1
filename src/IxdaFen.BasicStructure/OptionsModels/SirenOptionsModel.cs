/*
 * Adds one nullable relay number to AdvancedSettingsStatusModel, like MainLightOptionsModel.
 */
namespace IxdaFen.BasicStructure.OptionsModels
{
    public class SirenOptionsModel : AdvancedSettingsStatusModel
    {
        public int? Relay { get; set; }
    }
}
