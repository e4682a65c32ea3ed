using System;
using System.Threading.Tasks;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.Models.Settings
{
    /// <summary>
    /// Settings item: The printer's name, as the app shows and stores it.
    /// </summary>
    public class RenameSettingsModel : SettingsItemModel
    {
        public RenameSettingsModel(string value, Func<string, Task<string>> apply)
            : base(value, apply)
        {
        }
    }
}
