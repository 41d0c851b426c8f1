/*
 * Adds no members; it carries only what AdvancedSettingsStatusModel defines.
 */
namespace IxdaFen.BasicStructure.OptionsModels
{
    public class PowerMeterOptionsModel : AdvancedSettingsStatusModel
    {
    }
}
