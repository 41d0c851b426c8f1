/*
 * Adds one nullable GPIO pin number to AdvancedSettingsStatusModel; the service interface takes
 * this model in an UpdateOptionsAndEnabledStatus overload.
 */
namespace IxdaFen.BasicStructure.OptionsModels
{
    public class TempHumOptionsModel : AdvancedSettingsStatusModel
    {
        public int? GpioPin { get; set; }
    }
}
