namespace Valrenia.POVX.ThermomarkOld.Drv;

/// <summary>
/// Base of the identifiers the Thermomark driver uses for its contract names.
/// </summary>
public static class STR
{
  public const string DRV_ID_BASE = "Valrenia.POVX.ThermomarkOld";
}
