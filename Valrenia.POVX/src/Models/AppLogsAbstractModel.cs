/*
 * Base class for log models that turn their LogFileField-tagged public properties into log lines.
 * GetLogFileLines reflects over the runtime type, formats each shown property as "<Id> Label:
 * value", prepends a separator at position -100 and sorts everything by Position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valrenia.POVX.Logs.Attributes;


namespace Valrenia.POVX.Models
{
    public abstract class AppLogsAbstractModel
    {
        static readonly Random getrandom = new Random();
        private int _id;

        protected const string _defaultValue = "<ValueNotDetected>";

        public AppLogsAbstractModel() {
            // Random is not thread-safe, so the shared instance is locked; ids span 0 to 999 and
            // may repeat between models.
            lock(getrandom)
            {
                _id = getrandom.Next(1000);
            }
        }

        /// <summary>
        /// Zero-pads to four characters, so 42 becomes "0042".
        /// </summary>
        public string Id => _id.ToString().PadLeft(4, '0');
        
        public abstract string Name { get; }
        
        public IList<string> GetLogFileLines()
        {
            IList<string> lines = new List<string>();

            IList<Tuple<int, string>> lineData = new List<Tuple<int, string>>();
            lineData.Add(new Tuple<int, string>(-100, "------------------------"));

            foreach (var property in GetType().GetProperties())
            {
                if (property.GetCustomAttributes(typeof(LogFileField), false).FirstOrDefault() is LogFileField attr)
                {
                    var value = property.GetValue(this, null);
                    if (attr.IsShowLineToLog(value))
                    {
                        // Only properties declared exactly as IList<string> are expanded into one
                        // line per element; other types, including List<string>, are written once
                        // in their string form.
                        if (property.PropertyType == typeof(IList<string>))
                        {
                            var values = (value as IList<string>);
                            foreach (var line in values)
                            {
                                lineData.Add(new Tuple<int, string>(attr.Position, $"<{Id}> " + (attr.Label ?? property.Name) + ": " + line));
                            }
                        }
                        else
                        {
                            lineData.Add(new Tuple<int, string>(attr.Position, $"<{Id}> " + (attr.Label ?? property.Name) + ": " + property.GetValue(this, null)));
                        }
                    }
                }
            }

            // orderby is a stable sort, so equal Positions keep the reflection order.
            var x = from item in lineData
                    orderby item.Item1
                    select item;

            lines = x.Select(item => item.Item2).ToList();

            return lines;
        }

        

    }

}
