using System;

namespace Valrenia.POVX.Storage.Model
{
    /// <summary>
    /// Must stay [Serializable] because it is stored through BinaryFormatter.
    /// </summary>
    [Serializable]
    public class PrinterSettings
    {
        public double OffsetX { get; set; }
        public double OffsetY { get; set; }
    }
}
