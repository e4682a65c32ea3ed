using System;
using System.Threading.Tasks;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.Models.Settings
{
    /// <summary>
    /// Settings item: The printer's automatic power-off time.
    /// </summary>
    public class AutoOffSettingsModel : SettingsItemModel
    {
        public AutoOffSettingsModel(string value, Func<string, Task<string>> apply)
            : base(value, apply)
        {
        }
    }
}
