/*
 * Adds an LED auto-sequence on/off flag and callback URL strings to AdvancedSettingsStatusModel.
 */
using System.Collections.Generic;

namespace IxdaFen.BasicStructure.OptionsModels
{
    public class LocksStatusControlOptionsModel : AdvancedSettingsStatusModel
    {
        public bool EnabledLedAutoSequence { get; set; }

        public List<string> CallbackUrl { get; set; }
    }
}
