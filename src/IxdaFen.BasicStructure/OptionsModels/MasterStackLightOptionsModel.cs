/*
 * Same shape as MainLightOptionsModel: one nullable Relay over AdvancedSettingsStatusModel.
 */
namespace IxdaFen.BasicStructure.OptionsModels
{
    public class MasterStackLightOptionsModel : AdvancedSettingsStatusModel
    {
        public int? Relay { get; set; }
    }
}
