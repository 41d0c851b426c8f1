/*
 * Adds an optional relay number and a list of callback URL strings to AdvancedSettingsStatusModel.
 */
using System.Collections.Generic;

namespace IxdaFen.BasicStructure.OptionsModels
{
    public class HeatElemOptionsModel : AdvancedSettingsStatusModel
    {
        public int? Relay { get; set; }

        public List<string> CallbackUrl { get; set; }
    }
}
