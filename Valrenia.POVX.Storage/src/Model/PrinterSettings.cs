/*
 * Carries a printer's X and Y offsets as two settable doubles, marked serializable.
 */
using System;

namespace Valrenia.POVX.Storage.Model
{
    /// <summary>
    /// Stored through PrinterDataStorage.
    /// </summary>
    [Serializable]
    public class PrinterSettings
    {
        public double OffsetX { get; set; }
        public double OffsetY { get; set; }
    }
}
