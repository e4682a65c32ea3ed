namespace Valrenia.POVX.Printers;

using Connection;
using Status;

/// <summary>
/// Common printer fields and methods
/// </summary>
public abstract class AbstractPrinter : IPrinter
{
  public PrinterConnectionTypeEnum ConnectionType { get; protected set; }

  /// <summary>
  /// An address that is used to connect to the printer.
  /// The meaning of the address is specific to the printer.
  /// </summary>
  public string Address { get; }
  public string PrinterId { get; }
  public abstract IPrinterFamily PrinterFamily { get; }
  public abstract IPrinterModel Model { get; }

  public string Name { get; protected set; }

  public abstract bool IsConnected { get; }
  public abstract bool IsConnectionStateChanging { get; }
  public abstract bool IsBusy { get; }

  public abstract Connection.IConnectionManager ConnectionManager { get; }
  public abstract event EventHandler<ConnectedEventArgs> ConnectionStatusChanged;
  public abstract event EventHandler BusyStatusChanged;

  public abstract IStatus GetStatus();

  public abstract void StartConnect();
  public abstract void Disconnect();

  /// <summary>
  /// Address and id are fixed for the printer's lifetime; connection type and name are set by
  /// subclasses.
  /// </summary>
  public AbstractPrinter(string address, string id)
  {
    Address = address;
    PrinterId = id;
  }

  public override string ToString()
  {
    // Used for logging; Name may still be null when no subclass has set it.
    return "Name:" + Name + ",Address:" + Address + ",ConnectionType:" + ConnectionType + ",PrinterId:" + PrinterId;
  }
}
