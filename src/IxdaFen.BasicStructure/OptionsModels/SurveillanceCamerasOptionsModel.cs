/*
 * Adds a list of CameraConfig entries and a list of callback URL strings to
 * AdvancedSettingsStatusModel.
 */
using System.Collections.Generic;
using IxdaFen.BasicStructure.Entities;

namespace IxdaFen.BasicStructure.OptionsModels
{
    public class SurveillanceCamerasOptionsModel : AdvancedSettingsStatusModel
    {
        public List<CameraConfig> CamerasConfig { get; set; }

        public List<string> CallbackUrl { get; set; }
    }
}
