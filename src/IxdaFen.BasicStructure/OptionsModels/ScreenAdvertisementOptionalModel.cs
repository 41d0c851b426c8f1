/*
 * Adds an integer time interval plus orientation and advertisement fields, both held as plain
 * strings.
 */
namespace IxdaFen.BasicStructure.OptionsModels
{
    public class ScreenAdvertisementOptionalModel : AdvancedSettingsStatusModel
    {
        public int TimeInterval { get; set; }

        public string VideoOrientation { get; set; }

        public string Advertisement { get; set; }

    }
}
