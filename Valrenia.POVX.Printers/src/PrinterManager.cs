using Valrenia.POVX.Logs;
using Valrenia.POVX.Storage;
using Valrenia.POVX.Storage.Core;
using Valrenia.POVX.Storage.Model;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Valrenia.POVX.Printers
{
  /// <summary>
  /// Exactly one of the two collections is filled; the other is the shared empty list, never null.
  /// </summary>
  public class PrinterListChangedEventArgs : EventArgs
  {
    public IReadOnlyCollection<IPrinter> PrintersAdded { get; }
    public IReadOnlyCollection<IPrinter> PrintersRemoved { get; }
    
    private PrinterListChangedEventArgs(
      IReadOnlyCollection<IPrinter> added,
      IReadOnlyCollection<IPrinter> removed)
    {
      PrintersAdded = added;
      PrintersRemoved = removed;
    }

    /// <summary>
    /// One read-only empty list is shared by every event, so it must never be cast back and
    /// modified.
    /// </summary>
    private static IReadOnlyCollection<IPrinter> EmptyList =
      new List<IPrinter>().AsReadOnly();

    public static PrinterListChangedEventArgs FromAddedPrinter(
      IPrinter printer)
    {
      return FromAddedPrinters(new IPrinter[] { printer });
    }

    /// <summary>
    /// The collection wraps the caller's list without copying, so the caller must not change it
    /// after raising the event.
    /// </summary>
    public static PrinterListChangedEventArgs FromAddedPrinters(
      IList<IPrinter> printers)
    {
      return new PrinterListChangedEventArgs(
        new System.Collections.ObjectModel.ReadOnlyCollection<IPrinter>(printers),
        EmptyList);
    }

    public static PrinterListChangedEventArgs FromRemovedPrinters(
      IList<IPrinter> printers)
    {
      return new PrinterListChangedEventArgs(
        EmptyList,
        new System.Collections.ObjectModel.ReadOnlyCollection<IPrinter>(printers));
    }
  }

  /// <summary>
  /// Printers live in two structures: a dictionary keyed by id for lookup and a list that keeps
  /// insertion order. Both are only changed under _printersLock, so they stay in step.
  /// </summary>
  public class PrinterManager : IPrinterDiscoveryCallback
  {
    public event EventHandler<PrinterListChangedEventArgs> PrinterListChanged;

    private readonly object _printersLock = new object();

    private bool printersRestored = false;

    private bool restoringPrinters = false;

    // printerId => IPrinter
    private readonly ConcurrentDictionary<string, IPrinter> _printers
      = new ConcurrentDictionary<string, IPrinter>();

    // Ordered list of the added printers ( @see _printers directory)
    private readonly List<IPrinter> _printersOrder = new List<IPrinter>();

    private IPrinter _activePrinter = null;

    public IPrinter ActivePrinter
    {
      get { lock (_printersLock) { return _activePrinter; } }
    }

    /// <summary>
    /// Find printer by BLE address.
    /// </summary>
    /// <param name="address">BLE address.</param>
    /// <returns>Printer or null.</returns>
    public IPrinter FindPrinterByAddress(string address)
    {
      lock (_printersLock)
      {
        return _printersOrder.FirstOrDefault(x => x.Address == address);
      }
    }

    /// <summary>
    /// Find printer by Printer UID.
    /// </summary>
    /// <param name="id">Printer UID (id).</param>
    /// <returns>Printer or null.</returns>
    public IPrinter FindPrinterById(string id)
    {
      lock (_printersLock)
      {
        // This is a linear scan rather than TryGetValue; a null id finds nothing and returns null.
        var kv = _printers.FirstOrDefault(pair => pair.Key == id);
        return kv.Value;
      }
    }

    /// <summary>
    /// Apply the given lambda for all printers in the list.
    /// </summary>
    /// <param name="handler">Action to be applied.</param>
    public void ForEachPrinterDo(Action<IPrinter> handler)
    {
      // The handler runs while the lock is held, so it must not call back into a method that waits
      // on another thread holding this lock.
      lock (_printersLock)
      {
        foreach(var p in _printersOrder)
        {
          handler(p);
        }
      }
    }

    /// <summary>
    /// Apply the given lambda for all printers and produce a list of results.
    /// Useful to extract some data.
    ///<para> Example:
    /// IPrinter.Address[] addresses =
    ///     ForEachPrinterProduce(p => p.Address).ToArray();
    /// </para>
    /// </summary>
    /// <typeparam name="T">Extracted from the printer object data type.</typeparam>
    /// <param name="handler">The lambda expression.</param>
    /// <returns></returns>
    public IEnumerable<T> ForEachPrinterProduce<T>(Func<IPrinter, T> handler)
    {
      lock (_printersLock)
      {
        // Results are collected into a new list inside the lock, so callers can enumerate them
        // after the lock is released.
        if (!_printersOrder.Any()) return Enumerable.Empty<T>();

        var results = new List<T>(_printersOrder.Count);
        foreach (var printerConnector in _printersOrder)
        {
          var result = handler(printerConnector);
          results.Add(result);
        }

        return results;
      }
    }

    public void OnPrinterDiscovered(IPrinter printer)
    {
      bool newFound = false;
      lock (_printersLock)
      {
        // TryAdd both tests and inserts, so a printer discovered again with a known id is ignored
        // and raises no event.
        if (_printers.TryAdd(printer.PrinterId, printer))
        {
          PLog.VTM("Discovered new printer: " + printer.PrinterId + " : "
            + printer.Address);
          _printersOrder.Add(printer);
          // The storage task is not awaited; its result and any failure are not observed here.
          AddPrinterToStorage(printer);
          newFound = true;
        }
      }

      // The event is raised outside the lock so handlers can call back into the manager. The
      // sender is the printer here, whereas the other events pass the manager.
      if (newFound)
        PrinterListChanged?.Invoke(printer,
          PrinterListChangedEventArgs.FromAddedPrinter(printer));
    }

    /// <summary>
    /// Forced to store the printer to the storage, even if it is already stored.
    /// </summary>
    /// <param name="printer"></param>
    /// <returns></returns>
    private static Task<bool> AddPrinterToStorage(IPrinter printer)
    {
      // Only printers that provide a serializer can be persisted; any other type is logged and
      // reported as false.
      if (printer is IStorablePrinter storable)
      {
        PLog.VTM("Storing printer " + printer.PrinterId + " : "
        + printer.Name + ":" + printer.Address);

        IPrinterSerializer serializer = storable.PrinterSerializer;
        PrinterConnectorsStorage store = new PrinterConnectorsStorage();
        PrinterConnectorDataEntity entity = serializer.Serialize(printer);
        return store.AddPrinter(entity);
      }
      else
      {
        PLog.VTM($"Unable to store unknown printer type ({printer.GetType()}): {printer.Name}:{printer.Address}");
        return Task.FromResult(false);
      }
    }

    /// <summary>
    /// Restore at least once. Stays with no actions when already restored.
    /// </summary>
    /// <returns></returns>
    public async Task RestorePrintersFromStorage(bool forceRestore = false)
    {
      lock (_printersLock)
      {
        // The checks and the setting of restoringPrinters happen in separate lock blocks, so two
        // callers can both pass the checks before either sets the flag.
        if (restoringPrinters)
        {
          PLog.VMC("Already restoring printers, skipping.");
          return;
        }

        if (printersRestored && !forceRestore)
        {
          PLog.VMC("Printers were already restored and new restore was not forced, skipping.");
          return;
        }
      }

      try {
        lock (_printersLock) { restoringPrinters = true; }
        PLog.VMC("Starting restoring printers from storage.");
        await RestorePrintersFromStorageAsync()
          .ConfigureAwait(false);
        PLog.VMC("Finished restoring printers");
        // The restored flag is set only on success, so a failed restore is retried by the next
        // unforced call.
        lock (_printersLock) { printersRestored = true; }
      }
      catch (Exception e)
      {
        PLog.VMC($"Failed to restore printers: {e}");
        throw;
      }
      finally
      {
        // The restoring flag is always cleared, even when an exception is rethrown, so later calls
        // are not skipped forever.
        lock (_printersLock) { restoringPrinters = false; }
      }
    }

    private async Task RestorePrintersFromStorageAsync()
    {
      var storedPrinters = await new PrinterConnectorsStorage().GetPrintersAsync(true);
      var restoredPrinters = new List<IPrinter>();
      lock (_printersLock)
      {
        foreach (var p in storedPrinters)
        {
          var printer = p.Printer;

          // Printers already present, for example from discovery, keep their existing instance;
          // the stored copy is dropped.
          if (_printers.TryAdd(printer.PrinterId, printer))
          {
            PLog.VTM("Restored printer: " + printer.PrinterId + " : "
              + printer.Address);
            _printersOrder.Add(printer);
            restoredPrinters.Add(printer);
          }
        }
      }

      if (restoredPrinters.Count > 0)
      {
        // One event carries all restored printers. No event is raised when storage adds nothing
        // new.
        PrinterListChanged?.Invoke(this,
          PrinterListChangedEventArgs.FromAddedPrinters(restoredPrinters));
      }
    }

    /// <summary>
    /// Removes printer from the PrinterManager, printer is removed from the printers list
    /// and from the storage.
    /// </summary>
    /// <param name="uid">Printer to remove.</param>
    /// <param name="alsoRemoveFromStorage">Flag indicating whether to remove
    /// from the storage.</param>
    /// <returns></returns>
    public async Task RemovePrinter(string uid, 
      bool alsoRemoveFromStorage = true)
    {
      bool removed = false;
      IPrinter printer;

      lock (_printersLock) {
        // An unknown uid removes nothing and raises no event; it also leaves storage untouched.
        if (_printers.TryRemove(uid, out printer))
        {
          _printersOrder.Remove(printer);
          removed = true;
        }
      }

      if (removed)
      {
        PrinterListChanged?.Invoke(this,
          PrinterListChangedEventArgs.FromRemovedPrinters(new IPrinter[] { printer }));

        if (alsoRemoveFromStorage)
        {
          // Storage is deleted only after the in-memory removal and the event have happened.
          await new PrinterConnectorsStorage().DeletePrinter(uid);
        }
      }
    }

    /// <summary>
    /// Clears the list of printers managed by the PrinterManager,
    /// optionally also clears the persistent storage.
    /// </summary>
    /// <param name="alsoClearStorage"></param>
    public void ClearPrinters(bool alsoClearStorage)
    {
      List<IPrinter> removed = null;
      lock (_printersLock)
      {
        // The list is copied before clearing so the event can report what was removed.
        removed = new List<IPrinter>(_printersOrder);
        _printers.Clear();
        _printersOrder.Clear();
      }

      // Clearing an empty manager raises no event, but storage is still cleared when requested.
      if(removed.Count > 0)
      {
        PrinterListChanged?.Invoke(this,
          PrinterListChangedEventArgs.FromRemovedPrinters(removed));
      }

      if (alsoClearStorage)
      {
        ClearStorage();
      }
    }

    /// <summary>
    /// Clears the Printer storage on the device.
    /// </summary>
    public void ClearStorage()
    {
      new PrinterConnectorsStorage().Clear();
    }

    /// <summary>
    /// Returns the service printer, ensuring that the current service printer
    /// is still valid (stored in the PrinterManager).
    /// Selects another printer if needed or returns null.
    /// </summary>
    /// <returns></returns>
    public IPrinter EnsureActivePrinter()
    {
      lock (_printersLock)
      {
        // An active printer that was removed from the manager is dropped first, so a stale
        // selection is never returned.
        if(_activePrinter != null 
          && !_printers.ContainsKey(_activePrinter.PrinterId))
        { 
          _activePrinter = null;
        }

        if (_activePrinter == null)
        {
          if (_printers.Any())
          {
            // The fallback is the dictionary's first entry, not the first printer in insertion
            // order.
            _activePrinter = _printers.First().Value;
          }
        }

        return _activePrinter;
      }
    }

    /// <summary>
    /// Selects active printer by ID (on of the UIDs is expected to keep
    /// the compatibility with IBLEPrinter).
    /// If printer is not found, the active printer is not changed.
    /// </summary>
    /// <param name="id">Printer id (UID).</param>
    public void SetActivePrinterById(string id)
    {
      // A null id is ignored, because a null key would make the dictionary lookup throw.
      if (id == null) return;

      lock (_printersLock)
      {
        if (_printers.TryGetValue(id, out IPrinter printer))
        {
          _activePrinter = printer;
        }
      }
    }

    public override string ToString()
    {
      string result = "";
      lock (_printersLock)
      {
        foreach (var printer in _printersOrder)
        {
          // The string is rebuilt with each append; the result starts with a newline and is empty
          // when no printers are held.
          result += "\nPrinter :" + printer;
        }
      }
      return result;
    }
  }
}
