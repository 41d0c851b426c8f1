/*
 * Declares no members beyond AdvancedSettingsStatusModel, like PowerMeterOptionsModel.
 */
namespace IxdaFen.BasicStructure.OptionsModels
{
    public class SpeakerOptionsModel : AdvancedSettingsStatusModel
    {
    }
}
