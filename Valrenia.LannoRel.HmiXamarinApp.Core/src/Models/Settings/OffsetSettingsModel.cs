using System;
using System.Threading.Tasks;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.Models.Settings
{
    /// <summary>
    /// Settings item: The printer's sensor offset (the sensor calibration value, 0 to 99).
    /// </summary>
    public class OffsetSettingsModel : SettingsItemModel
    {
        public OffsetSettingsModel(string value, Func<string, Task<string>> apply)
            : base(value, apply)
        {
        }
    }
}
