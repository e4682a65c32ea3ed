namespace Valrenia.POVX.Printers
{
    /// <summary>
    /// Constants that denote preview versions of printers of which the devices are not finished yet.
    /// Once the devices are finished, the constants are renamed, as the printers are not handled differently in code.
    /// Therefore only the name is swapt.
    /// </summary>
    public static class PrinterModelNames
    {
        /// <summary>
        /// Model names are compared as exact strings, so each value must match the name the device
        /// reports, including case, spaces and the version suffix.
        /// </summary>
        public const string ThermomarkGo = "THERMOMARK GO";
        public const string ThermomarkGoK = "THERMOMARK GO.K";
        public const string Thermofox = "THERMOFOX";

        /// <summary>
        /// The 2.0 variant is a separate constant; the base name is a prefix of it, so a prefix
        /// match would not tell the two apart.
        /// </summary>
        public const string ThermomarkCard = "THERMOMARK CARD";
        public const string ThermomarkCard20 = "THERMOMARK CARD 2.0";

        public const string ThermomarkRoll = "THERMOMARK ROLL";
        public const string ThermomarkRoll20 = "THERMOMARK ROLL 2.0";

        public const string ThermomarkPrime = "THERMOMARK PRIME";
        public const string ThermomarkPrime20 = "THERMOMARK PRIME 2.0";

        public const string BluemarkId = "BLUEMARK ID";
        public const string BluemarkIdColor = "BLUEMARK ID COLOR";
    }
}
