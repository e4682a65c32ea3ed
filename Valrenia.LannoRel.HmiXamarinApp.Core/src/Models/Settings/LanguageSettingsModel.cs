using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.Models.Settings
{
    /// <summary>
    /// Settings item: The printer's display language, one of Languages.
    /// </summary>
    public class LanguageSettingsModel : SettingsItemModel
    {
        public LanguageSettingsModel(IReadOnlyList<string> languages, string value, Func<string, Task<string>> apply)
            : base(value, apply)
        {
            Languages = languages;
        }

        public IReadOnlyList<string> Languages { get; }
    }
}
