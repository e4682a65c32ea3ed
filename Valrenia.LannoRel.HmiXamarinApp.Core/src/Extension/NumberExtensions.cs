using System;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.Extension
{
    public static class NumberExtensions
    {
        /// <summary>
        /// The value rounded to the nearest integer.
        /// </summary>
        public static int ToInt32(this float value)
        {
            return Convert.ToInt32(value);
        }
    }
}
