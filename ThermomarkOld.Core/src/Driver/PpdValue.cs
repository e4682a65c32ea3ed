/*
 * Splits a decimal value into a direction flag, whole units and tenths, and stores them as three
 * text entries in a string dictionary.
 */
using System;

namespace ThermomarkOld.Core.Driver;

public class PpdValue
{
    public const string DIR         = "DIR";
    public const string Dir         = "Dir";
    public const string ROUGH       = "VK";
    public const string FINE        = "NK";
    public const string NEGATIVE_PREFIX = "N";
    public const string POSITIVE_PREFIX = "P";

    /// <summary>
    /// Writes three entries derived from RoughFine. For name "X", prefix "p" and value -2.37 it
    /// adds XDir="pDIRN", XVK="pVK2", XNK="pNK4". Dictionary.Add throws if any of the keys is
    /// already present, so each name can be added only once per dictionary.
    /// </summary>
    public static void AddToDictionary(
        in System.Collections.Generic.Dictionary<string, string> dict,
        in string name, in string valuePrefix, in double value)
    {
        int i; int f; bool isN;
        RoughFine(in value, out i, out f, out isN);
        var key_    = name        + Dir;
        var vkKey   = name        + ROUGH;
        var nkKey   = name        + FINE;
        var val_    = valuePrefix + DIR  + (isN ? NEGATIVE_PREFIX : POSITIVE_PREFIX);
        var intStr  = valuePrefix + ROUGH + i.ToString();
        var fracStr = valuePrefix + FINE  + f.ToString();
        dict.Add(key_,  val_);
        dict.Add(vkKey, intStr);
        dict.Add(nkKey, fracStr);
    }

    /// <summary>
    /// Returns magnitudes, with the sign carried only in isNegative. Tenths are rounded, not
    /// truncated, with no carry into the whole part, so 2.97 gives whole 2 and tenths 10.
    /// </summary>
    public static void RoughFine(in double value, out int intPart, out int fractional10thPart, out bool isNegative)
    {
        double frac = value % 1;
        intPart = (int)(value - frac);
        fractional10thPart = (int)Math.Round(frac * 10, MidpointRounding.AwayFromZero);
        isNegative = value < 0;

        // C# % keeps the sign of the dividend, so for -2.37 both parts come out negative (-2 and
        // -4) and are flipped here to 2 and 4.
        if (isNegative)
        {
            fractional10thPart = fractional10thPart * -1;
            intPart = intPart * -1;
        }
    }
}
