/*
 * Holds the state every Thermomark printer shares: its driver, a status object built around the
 * printer itself, a PrinterId joined from address and name, and a model picked from the name
 * prefix. Subclasses supply job sending, bond and discovery checks, the queue manager and the
 * serializer. The protected _connectionManager and _nativePrintManager are never assigned here, so
 * they stay null unless a subclass sets them, and this class only hands them back through
 * ConnectionManager and GetThermomarkPrintManager. Connection type is fixed to TCP and the busy
 * flag is set once to false.
 */
using System;
using Valrenia.POVX.Printers;
using Valrenia.POVX.Printers.Connection;
using Valrenia.POVX.Printers.Status;
using Valrenia.POVX.Printers.Print;
using ThermomarkOld.Core.Errors;
using Valrenia.POVX.Storage.Core;
using ThermomarkOld.Core.Printers;

namespace ThermomarkOld.Core.Driver
{


    public abstract class AbstractThermomarkPrinter : IThermomarkPrinter
    {
        public ThermomarkDriver Driver { get; }
        
        private readonly IStatus _status;
        protected IConnectionManager _connectionManager;
        protected ThermomarkPrintManager _nativePrintManager;
        private IThermomarkPrinter _thermomarkPrinterImplementation;
        /// <summary>
        /// Starts true and is read here only through IsConnected; because it is protected,
        /// subclasses may change it.
        /// </summary>
        protected bool _isConnected = true;

        public abstract void SendPrintJob(string prnFilePath);
        
        public abstract bool IsBonded();
        
        public abstract bool IsDiscovered();
        
        public abstract IPrintQueueManager GetPrintQueueManager();

        public abstract IPrinterSerializer PrinterSerializer { get; }

        public AbstractThermomarkPrinter(ThermomarkDriver driver, string address, string name)
        {
            Driver = driver;
            // Runs before Name, Address and Model are assigned, so the status object receives an
            // instance whose properties are still null at that moment.
            _status = new ThermomarkStatus(this);
            Name = name;
            Address = address;
            // Address A and name B give the id "A|B", so two printers at one address get different
            // ids when their names differ.
            PrinterId = address + "|" + name;
            // Model is picked by name prefix; a name matching none of them leaves Model null,
            // and a null name throws here.
            if (Name.StartsWith("THERMOMARK CARD") || Name.StartsWith("THERMOMARK PRIME"))
            {
                Model = new ThermomarkCardPrinterModel();
            }
            else if (Name.StartsWith("THERMOMARK ROLL"))
            {
                Model = new ThermomarkRollPrinterModel();
            }

            ConnectionType = PrinterConnectionTypeEnum.TCP;
            IsConnectionStateChanging = false;
            IsBusy = false;
        }

        public string Name { get; }

        public string Address { get; }

        public string PrinterId { get; }

        public IPrinterFamily PrinterFamily => ThermomarkPrinterFamily.Instance;

        public IPrinterModel Model { get; }

        public PrinterConnectionTypeEnum ConnectionType { get; }

        public IStatus GetStatus()
        {
            return _status;
        }

        public bool IsConnected => _isConnected;

        public bool IsConnectionStateChanging { get; protected set; }

        public event EventHandler<ConnectedEventArgs> ConnectionStatusChanged;

        public bool IsBusy { get; }

        public event EventHandler BusyStatusChanged;

        public IConnectionManager ConnectionManager => _connectionManager;

        public void StartConnect()
        {
        }

        public void Disconnect()
        {
        }

        public ThermomarkPrintManager GetThermomarkPrintManager()
        {
            return _nativePrintManager;
        }
    }
}
