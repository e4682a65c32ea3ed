/*
 * Describes the card model and turns one page's size, card material and user adjustments into a
 * CUPS-style option string. It fixes ribbon saving, rotation, sensor LSE, tear-off off and image
 * optimization on, and adds size, speed, heat and offsets through the common helpers. It then
 * writes page numbering, shield thickness, the immediate flag, material form and number, and the
 * display name into four script parameters.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Valrenia.POVX.Printers;
using Valrenia.POVX.Printers.Print;
using ThermomarkOld.Core.Driver;
using ThermomarkOld.Core.PrintParams;

namespace ThermomarkOld.Core.Printers
{
    public class ThermomarkCardPrinterModel : IThermomarkPrinterModel
    {
        public string Name => "THERMOMARK CARD";

        public IPrinterFamily Family => ThermomarkPrinterFamily.Instance;

        public Driver.Thermomark ModelId()
        {
            return Driver.Thermomark.CARD;
        }

        public double Dpmm()
        {
            return 11.807086614173228; // 300 DPI
        }

        public string PreparePageCupsParams(in PrintJobID printJobId, in int seq, in int total, in int copies, in double width, in double height, in MaterialParams material, in UserParams user)
        {
            var globalObjOffsetX = user.OffsetX;
            var globalObjOffsetY = user.OffsetY;
            
            // Throws when the job carries only roll material.
            var params_ = material.Card ?? throw new NullReferenceException("MaterialParams.Card");

            // Each key is added once; a second Add of the same key would throw.
            var options = new Dictionary<string, string>();

            options.Add("RibbonSaver", "True");
            options.Add("LabelRotate", "True");
            options.Add("LabelSensor", "LSE");
            options.Add("TearOffMode", "False");
            options.Add("ImageOpt", "True");
            options.Add("ppi", "300x300");
            ThermomarkCommonOptions.InsertPageSizeOptions(options, width, height);
            ThermomarkCommonOptions.InsertSpeedOption(options, params_.PrintSpeed, user.SpeedOverride);
            ThermomarkCommonOptions.InsertPrintHeatOption(options, params_.PrintHeat, user.HeatOffset);
            ThermomarkCommonOptions.InsertOffsetsXYOptions(options, globalObjOffsetX, globalObjOffsetY);

            // Doubled braces stay literal: a total of 3 gives "i Page {PageNum+1} of 3".
            options.Add("JScriptParam1", string.Format("i Page {{PageNum+1}} of {0}", total));
            // Invariant culture with one decimal place keeps a dot separator: a thickness of 2m
            // becomes "2.0", giving ",Z2.0", or ",Z2.0,I" for an immediate print.
            var codStr = string.Format(CultureInfo.InvariantCulture, "{0:0.0}", params_.ShieldThickness);
            options.Add("JScriptParam2", $",Z{codStr}" + (user.ImmediatePrint ? ",I" : ""));
            options.Add("JScriptParam3", $"E MEDIA;T:{params_.MaterialForm},N:{params_.MaterialNumber}");
            // A null display name leaves just ";".
            options.Add("JScriptParam4", ";" + params_.DisplayName);
            

            return ThermomarkCommonOptions.CupsOptionsToString(options);
        }

        public bool ShouldMergeRasters()
        {
            return false;
        }
    }
}
