/*
 * Describes the printer family: its name, the model names it lists, and which PPD file each of the
 * two driver model kinds uses.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Valrenia.POVX.Printers;

namespace ThermomarkOld.Core.Driver;

public enum Thermomark
{
  CARD, ROLL
}

public class ThermomarkPrinterFamily
  : IPrinterFamily
{
  /// <summary>
  /// Maps each model kind to a PPD file name. The name is joined with the driver's ppd folder to
  /// form the full path.
  /// </summary>
  public static readonly IReadOnlyDictionary<Thermomark, string> _ppd = new Dictionary<Thermomark, string>()
  {
    { Thermomark.CARD, "phoenixtc300.ppd.v142" },
    { Thermomark.ROLL, "phoenixtr300.ppd.v142" }
  };

  public const string THERMOMARK_CARD      = "THERMOMARK CARD";
  public const string THERMOMARK_CARD_PLUS = "THERMOMARK CARD PLUS";
  public const string THERMOMARK_PRIME     = "THERMOMARK PRIME";
  public const string THERMOMARK_ROLL      = "THERMOMARK ROLL";
  public const string THERMOMARK_ROLL_X1   = "THERMOMARK ROLL X1";
  public string Name   => "THERMOMARK";
  public IReadOnlyList<string> ModelNames { get; } = new ReadOnlyCollection<string>(new[]
  {
    THERMOMARK_CARD,
    THERMOMARK_CARD_PLUS,
    THERMOMARK_PRIME,
    THERMOMARK_ROLL,
    THERMOMARK_ROLL_X1
  });

  public bool PrintOffsetsAppliedByDriver => false;

  /// <summary>
  /// Plain indexer lookup, which throws KeyNotFoundException for a kind that has no entry. Both
  /// current enum members are mapped.
  /// </summary>
  public static string PpdFile(Thermomark model)
  {
    return _ppd[model];
  }

  public static readonly IPrinterFamily Instance = new ThermomarkPrinterFamily();
}
