using System;
using System.Drawing;
using System.Threading.Tasks;
using Valrenia.POVX.Discovery;
using Valrenia.POVX.Printers;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.Services
{
    /// <summary>
    /// The platform's printer host: discovery, the printers found and the radios they need.
    /// </summary>
    public interface IHMIApplication
    {
        DiscoveryManager DiscoveryManager { get; }

        PrinterManager PrinterManager { get; }

        /// <summary>
        /// Called with the new Bluetooth state (true when on) whenever it changes.
        /// </summary>
        Action<bool> BluetoothStatusChange { get; set; }

        /// <summary>
        /// Bounds of the view that a share sheet is anchored to; empty where none is needed.
        /// </summary>
        Rectangle SharingViewBounds { get; }

        Task<bool> IsBluetoothEnabled();

        /// <summary>
        /// Opens the system screen where the user turns Bluetooth on.
        /// </summary>
        void TurnOnBluetooth();

        bool IsLocationServicesEnabled();

        /// <summary>
        /// Opens the system screen where the user turns location services on.
        /// </summary>
        void EnableLocationServices();
    }
}
