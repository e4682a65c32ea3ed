namespace Valrenia.POVX.Printers
{
	/// <summary>
	/// Discovery callback.
	/// </summary>
	public interface IPrinterDiscoveryCallback {
		/// <summary>
		/// Printer successfully discovered during <see cref="IPrinterDiscovery.DiscoverPrintersAsync(IPrinterDiscoveryCallback)"/> call.
		/// Provides new discovery result asynchronously. Test for <seealso cref="IPrinter.Connected"/> to check if printer was already connected via this transport.
		/// If so - device will not be recognized by POVX as new one.
		/// </summary>
		/// <param name="printer"></param>
		void OnPrinterDiscovered(IPrinter printer);
	}
}
