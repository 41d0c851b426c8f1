/*
 * Adds a list of callback URL strings, nothing else, to AdvancedSettingsStatusModel.
 */
using System.Collections.Generic;

namespace IxdaFen.BasicStructure.OptionsModels
{
    public class PresenceOptionsModel : AdvancedSettingsStatusModel
    {
        public List<string> CallbackUrl { get; set; }

    }
}
