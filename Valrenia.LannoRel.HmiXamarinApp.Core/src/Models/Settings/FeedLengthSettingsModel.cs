using System;
using System.Threading.Tasks;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.Models.Settings
{
    /// <summary>
    /// Settings item: The printer's fixed feed length.
    /// </summary>
    public class FeedLengthSettingsModel : SettingsItemModel
    {
        public FeedLengthSettingsModel(string value, Func<string, Task<string>> apply)
            : base(value, apply)
        {
        }
    }
}
