/*
 * Marks a property for log output; ShowIsEmpty false hides it only while its value is null.
 */
using System;

namespace Valrenia.POVX.Logs.Attributes
{
    [AttributeUsage(AttributeTargets.Property)]
    public class LogFileField : Attribute
    {
        public string Label;
        public bool ShowIsEmpty = true;

        public int Position = 100;

        public bool IsShowLineToLog(object value)
        {
            return ShowIsEmpty || value != null;
        }

    }
}
