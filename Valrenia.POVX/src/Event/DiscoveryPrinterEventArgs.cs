namespace Valrenia.POVX.Event
{
    using System;
    using Valrenia.POVX.Printers;

    /// <summary>
    /// The discovery printer event args.
    /// </summary>
    public class DiscoveryPrinterEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the printer.
        /// </summary>
        public IPrinter Printer { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="DiscoveryPrinterEventArgs"/> class.
        /// </summary>
        /// <param name="p">
        /// The p.
        /// </param>
        public DiscoveryPrinterEventArgs(IPrinter p)
        {
            // Stored as given, so a null printer reaches subscribers unchanged; OnDiscovered only
            // raises this event for a non-null printer.
            this.Printer = p;
        }
    }
}
