/*
 * Per-material print offsets for one printer, saved under MaterialId by
 * PrinterSettingsMatFileStorage.
 */
using System;

namespace Valrenia.POVX.Storage.Model
{
    [Serializable]
    public class PrinterSettingsMatFile
    {        
        public string MaterialId { get; set; }
        public double OffsetX { get; set; }
        public double OffsetY { get; set; }
    }
}
