using System;
using Valrenia.POVX.Printers.Connection;
using Valrenia.POVX.Printers.Status;

namespace Valrenia.POVX.Printers
{
    /// <summary>
    /// Provides access to printer properties and also properties of var in the chain
    /// </summary>
    public interface IPrinter
    {
        /// <summary>
        /// Gets printer name such as POV1-0007-285047. It is determined by corresponding Bluetooth setting.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets Bluetooth mac address of the printer.
        /// </summary>
        string Address { get; }

        /// <summary>
        /// Printer's unique identifier
        /// </summary>
        string PrinterId { get; }


        /// <summary>
        /// Gets family used to drive the model returned by GetModel.
        /// <para>Use PrinterFamily to get information suitable to identify a printer's
        /// family by a user.</para>
        /// </summary>
        [Obsolete("Deprecated, use Model.Family instead")]
        IPrinterFamily PrinterFamily { get; }

        /// <summary>
        /// Preferred over PrinterFamily; the family is reached through Model.Family.
        /// </summary>
        IPrinterModel Model { get; }

        /// <summary>
        /// Gets printer or var connectoin type such as BLE, WiFi, USB, ...
        /// With BTC is separate.
        /// </summary>
        PrinterConnectionTypeEnum ConnectionType { get; }

        /// <summary>
        /// PrintJob subscribes to this object's Root.MapUpdated, so the same instance has to keep
        /// raising updates.
        /// </summary>
        IStatus GetStatus();

        bool IsConnected { get; }

        bool IsConnectionStateChanging { get; }

        /// <summary>
        /// Event fired when printer connection state is changed
        /// </summary>
        event EventHandler<ConnectedEventArgs> ConnectionStatusChanged;

        /// <summary>
        /// Gets busy status from printer `busy` node.
        /// </summary>
        bool IsBusy { get; }

        /// <summary>
        /// Event fired when printer busy status is changed.
        /// </summary>
        event EventHandler BusyStatusChanged;

        IConnectionManager ConnectionManager { get; }

        void StartConnect();

        void Disconnect();
    }
}
