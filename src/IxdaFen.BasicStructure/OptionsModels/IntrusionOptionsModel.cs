/*
 * Adds only a list of callback URL strings to AdvancedSettingsStatusModel.
 */
using System.Collections.Generic;

namespace IxdaFen.BasicStructure.OptionsModels
{
    public class IntrusionOptionsModel : AdvancedSettingsStatusModel
    {
        public List<string> CallbackUrl { get; set; }

    }
}
