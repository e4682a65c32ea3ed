/*
 * Builds a fixed status tree for a printer once, at construction. The root map holds power,
 * materials, info, status, notifications and _sync nodes, and the built result is exposed as Root.
 * The update methods do not change that tree.
 */
using System;
using Valrenia.POVX.Logs;
using Valrenia.POVX.Printers;
using Valrenia.POVX.Printers.Status;

namespace ThermomarkOld.Core.Driver;

public class ThermomarkStatus
  : IStatus
{
  protected StatusMapBuilder sync;
  protected StatusMapBuilder root;
  protected StatusMapBuilder power;
  protected StatusArrayBuilder materials;
  private readonly StatusMapBuilder info;
  private readonly StatusMapBuilder status;
  protected StatusArrayBuilder notifications;
  public const string IdSync = "_sync";
  public const string IdRoot = "root";
  public const string IdPower = "power";
  public const string IdInfo = "info";
  public const string IdStatus = "status";
  public const string IdNotifications = "notifications";
  public const string IdMaterials = "materials";

  /// <summary>
  /// A single timestamp is taken so root and every child node share the same last-sync time, except
  /// _sync, which is given none. The bool arguments are passed to the builders as they stand.
  /// </summary>
  public ThermomarkStatus(IPrinter printer)
  {
    var time = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

    root = new StatusMapBuilder(printer, IdRoot);

    power = new StatusMapBuilder(printer, IdPower, true);
    power.SetLastSyncTime(time);
    root.AddNode(IdPower, power);

    materials = new StatusArrayBuilder(printer, IdMaterials);
    materials.SetLastSyncTime(time);
    root.AddNode(IdMaterials, materials);

    info = new StatusMapBuilder(printer, IdInfo, false);
    info.SetLastSyncTime(time);
    root.AddNode(IdInfo, info);

    status = new StatusMapBuilder(printer, IdStatus, false);
    status.SetLastSyncTime(time);
    root.AddNode(IdStatus, status);

    notifications = new StatusArrayBuilder(printer, IdNotifications, true);
    notifications.SetLastSyncTime(time);
    root.AddNode(IdNotifications, notifications);

    sync = new StatusMapBuilder(printer, IdSync, true);
    root.AddNode(IdSync, sync);

    root.SetLastSyncTime(time);
    // The "as" cast makes Root null if Build returns something that is not an IStatusMap.
    Root = root.Build() as IStatusMap;
  }

  public IStatusMap Root { get; }

  /// <summary>
  /// Always reports false, whatever the id or flag.
  /// </summary>
  public bool SetNotify(string id, bool notify)
  {
    return false;
  }

  public bool RequestUpdate(string id)
  {
    throw new NotImplementedException();
  }

  public bool CancelUpdate(string id)
  {
    throw new NotImplementedException();
  }
}
