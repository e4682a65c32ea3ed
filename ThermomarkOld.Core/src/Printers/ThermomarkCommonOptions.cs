/*
 * Static helpers that fill an option dictionary and render it as one space-separated string. The
 * models call the Insert helpers to add page size, speed, heat and offsets, then pass the finished
 * dictionary to CupsOptionsToString. That method turns "True" into a bare key, "False" into the
 * key prefixed with no, and anything else into key='value', giving every non-blank JScriptParam
 * value a closing CR LF.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using static ThermomarkOld.Core.Driver.PpdValue;

namespace ThermomarkOld.Core.Printers
{
    public class ThermomarkCommonOptions
    {
        /// <summary>
        /// Example: RibbonSaver True, TearOffMode False and ppi 300x300 render as "RibbonSaver
        /// noTearOffMode ppi='300x300'".
        /// </summary>
        public static string CupsOptionsToString(Dictionary<string, string> options)
        {
            var sb = new StringBuilder();
            foreach (var entry in options)
            {
                // Put a space between each print param
                if (sb.Length > 0)
                    sb.Append(" ");

                if ("True".Equals(entry.Value))
                {
                    sb.Append(entry.Key);
                }
                else if ("False".Equals(entry.Value))
                {
                    sb.Append("no" + entry.Key);
                }
                else
                {
                    var newV = entry.Value;

                    // make sure each non-blank script param ends with a crlf
                    if (entry.Key.StartsWith("JScriptParam") && !String.IsNullOrWhiteSpace(newV) && !newV.EndsWith("\r\n"))
                    {
                        // Values ending in CR get LF added, values ending in LF get that LF
                        // replaced by CR LF, and other values get CR LF appended, so all three end
                        // in exactly one CR LF.
                        if (newV.EndsWith("\r"))
                        {
                            newV += "\n";
                        }
                        else if (newV.EndsWith("\n"))
                        {
                            newV = newV.Substring(0, newV.Length - 1) + "\r\n";
                        }
                        else
                        {
                            newV += "\r\n";
                        }
                    }
                    sb.Append(entry.Key + "='" + newV + "'");
                }
            }

            return sb.ToString();
        }

        public static void InsertPageSizeOptions(Dictionary<string, string> options, double width, double height)
        {
            var widthMm = string.Format(CultureInfo.InvariantCulture, "{0:0.00}", width);
            var heightMm = string.Format(CultureInfo.InvariantCulture, "{0:0.00}", height);
            // Sizes are taken as millimetres: 50 by 30 gives "Custom.50.00x30.00mm", written under
            // five keys.
            var mediaValue = "Custom." + widthMm + "x" + heightMm + "mm";

            options.Add("media", mediaValue);
            options.Add("PageSize", mediaValue);
            options.Add("ImageableArea", mediaValue);
            options.Add("PaperDimension", mediaValue);
            options.Add("PageRegion", mediaValue);
        }

        public static void InsertSpeedOption(Dictionary<string, string> options, int materialDefaultPrintSpeed, int userSpeedOverride)
        {
            // A positive override is clamped to 30..125, so 200 gives HS125 and 10 gives HS30.
            // Zero or less falls back to the material speed, which is not clamped.
            var speed = userSpeedOverride > 0
                ? Math.Max(30, Math.Min(125, userSpeedOverride))
                : materialDefaultPrintSpeed;

            options.Add("Speed", $"HS{speed}");
        }

        public static void InsertPrintHeatOption(Dictionary<string, string> options, int materialDefaultPrintHeat, int userHeatOffset)
        {
            // Ranging from -10 to +10
            var heat = Math.Min(10, Math.Max(-10, (int)Math.Round((materialDefaultPrintHeat + userHeatOffset) / 100f * 20, MidpointRounding.AwayFromZero) - 10));

            if (heat == 0)
            {
                options.Add("Heat", "HH0");
            }
            else if (heat > 0)
            {
                options.Add("Heat", $"HHP{heat}");
            }
            else
            {
                options.Add("Heat", $"HHM{heat * -1}");
            }
        }

        public static void InsertOffsetsXYOptions(Dictionary<string, string> options, double offsetX, double offsetY)
        {
            var  fromKeyForOffsetX = "GlobalObjOffsetX";
            var toKeyForOffsetX = "GOOX";
            
            // Both offsets go through AddToDictionary from PpdValue, each with a long and a short
            // key name.
            AddToDictionary(options, fromKeyForOffsetX, toKeyForOffsetX, offsetX);
            
            var  fromKeyForOffsetY = "GlobalObjOffsetY";
            var toKeyForOffsetY = "GOOY";
            AddToDictionary(options, fromKeyForOffsetY, toKeyForOffsetY, offsetY);
        }
    }
}
