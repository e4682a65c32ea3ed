/*
 * Describes the roll model and turns one page's size, roll material and user adjustments into a
 * CUPS-style option string. Size, speed, heat and offsets come from the common helpers, as for
 * cards, but the script parameters carry only page numbering and the display name. Tear-off and
 * replace are on and image optimization is off. The sensor follows ContinuousMaterial, and the gap
 * height is split into rough and fine label gap values.
 */
using System;
using System.Collections.Generic;
using Valrenia.POVX.Printers;
using Valrenia.POVX.Printers.Print;
using ThermomarkOld.Core.Driver;
using ThermomarkOld.Core.PrintParams;
using static ThermomarkOld.Core.Driver.PpdValue;

namespace ThermomarkOld.Core.Printers
{
    public class ThermomarkRollPrinterModel : IThermomarkPrinterModel
    {
        public string Name => "THERMOMARK ROLL";

        public IPrinterFamily Family => ThermomarkPrinterFamily.Instance;

        public Driver.Thermomark ModelId()
        {
            return Driver.Thermomark.ROLL;
        }

        public double Dpmm()
        {
            return 11.807086614173228; // 300 DPI
        }

        public string PreparePageCupsParams(in PrintJobID printJobId, in int seq, in int total, in int copies, in double width, in double height, in MaterialParams material, in UserParams user)
        {
            var globalObjOffsetX = user.OffsetX;
            var globalObjOffsetY = user.OffsetY;
            
            // Throws when the job carries only card material.
            var params_ = material.Roll ?? throw new NullReferenceException("MaterialParams.Roll");

            var options = new Dictionary<string, string>();

            options.Add("ppi", "300x300");
            ThermomarkCommonOptions.InsertPageSizeOptions(options, width, height);
            ThermomarkCommonOptions.InsertSpeedOption(options, params_.PrintSpeed, user.SpeedOverride);
            ThermomarkCommonOptions.InsertPrintHeatOption(options, params_.PrintHeat, user.HeatOffset);
            ThermomarkCommonOptions.InsertOffsetsXYOptions(options, globalObjOffsetX, globalObjOffsetY);

            options.Add("JScriptParam1", string.Format("i Page {{PageNum+1}} of {0}", total));
            options.Add("JScriptParam4", ";" + params_.DisplayName);
            // A single space keeps these keys present yet blank, so the CR LF rule skips them and
            // they render as JScriptParam2=' ' and JScriptParam3=' '.
            options.Add("JScriptParam2", " ");
            options.Add("JScriptParam3", " ");
            options.Add("RibbonSaver", "True");
            options.Add("LabelRotate", "True");
            options.Add("TearOffMode", "True");
            options.Add("ImageOpt", "False");
            options.Add("Replace", "True");
            // Continuous material uses LSE, the sensor the card model always sets; gapped labels
            // use LSD.
            options.Add("LabelSensor", params_.ContinuousMaterial ? "LSE" : "LSD");
            // GapHeight is converted from decimal to double for RoughFine, whose rough and fine
            // outputs follow the LSG and LSGN prefixes.
            RoughFine((double)params_.GapHeight, out var gapRough, out var gapFine, out var gapNotched);
            options.Add("LabelGapVK", "LSG" + gapRough);
            options.Add("LabelGapNK", "LSGN" + gapFine);
            options.Add("BackFeed", "BFS");

            return ThermomarkCommonOptions.CupsOptionsToString(options);
        }

        public bool ShouldMergeRasters()
        {
            // Unlike the card model, this model asks for its rasters to be merged.
            return true;
        }
    }
}
