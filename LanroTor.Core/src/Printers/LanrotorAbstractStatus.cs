/*
 * Keeps a printer's status as a tree of builder nodes and republishes it as an immutable `Root`
 * map. The constructor builds the power, materials, info, status and notifications sections under
 * one root and gives each node a dotted id such as "info.model_name". It then indexes the nodes in
 * `LeafNodes` and `AllNodes` and seeds a cancel flag for each non-notifiable node. Leaf values
 * come from two sources: `UpdateLeafNodeByAd`, fed by advertisement data, and `RequestUpdate`,
 * which runs a background worker. That worker waits on a semaphore, clears the cancel flags for
 * the requested subtree, polls the printer with retries and then calls `PublishChanges`.
 * `CancelUpdate` sets those same flags, and the retry loop reads them.
 */
using System;
using Valrenia.POVX.Printers;
using Valrenia.POVX.Printers.Status;
using Valrenia.POVX.Printers.Connection;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using LanroTor.Core.Printers.BleAd;
using LanroTor.Core.Printers.BleAd.enums;
using Valrenia.POVX.Logs;
using LanroTor.Core.Utils;
using LanroTor.Core.Printers.Responses;

namespace LanroTor.Core.Printers
{
    public abstract class LanrotorAbstractStatus : IStatus
    {
        /// <summary>
        /// Source of the connection state, the connection manager, the name and address used in log
        /// lines, and the async getters that request updates call.
        /// </summary>
        public LanrotorAbstractPrinter Printer;
        /// <summary>
        /// Set once at the end of the constructor and replaced each time `PublishChanges` runs, so
        /// readers see builder changes only after a publish.
        /// </summary>
        public IStatusMap Root { get; set; }

        #region Root
        public const string IdRoot = "root";
        /// <summary>
        /// Top of the builder tree. Its id "root" is special in `MarkRequestCanceled` and
        /// `UpdateRequestNodesAsync`, where it means every node.
        /// </summary>
        protected StatusMapBuilder root;
        #endregion

        #region Power Section
        public const string IdPower = "power";
        public const string IdBatteryPercentage = "battery_percentage";
        public const string IdPowerConnected = "power_connected";
        public const string IdBatteryType = "battery_type";

        protected StatusMapBuilder power;
        protected StatusFieldBuilder<Decimal?> batteryPercentage;
        protected StatusFieldBuilder<bool?> powerConnected;
        protected StatusFieldBuilder<string> batteryType;
        #endregion

        #region Materials Section
        public const string IdMaterials = "materials";
        public const string IdPovxMaterial = "povx_material";
        public const string IdPaperType = "paper_type";
        public const string IdPaperWidth = "paper_width";
        public const string IdPaperColor = "paper_color";
        public const string IdRibbonColor = "ribbon_color";

        /// <summary>
        /// Array with a single element, `povxMaterial`, so every material leaf id has three
        /// segments, such as "materials.povx_material.paper_type".
        /// </summary>
        protected StatusArrayBuilder materials;
        protected StatusMapBuilder povxMaterial;
        protected StatusFieldBuilder<string> paperType;
        protected StatusFieldBuilder<float?> paperWidth;
        protected StatusFieldBuilder<string> paperColor;
        protected StatusFieldBuilder<string> ribbonColor;

        public const string IdOrderNumber = "order_number";
        public const string IdIsPrecut = "is_precut";
        public const string IdMaterialLeft = "material_left";

        protected StatusFieldBuilder<string> orderNumber;
        protected StatusFieldBuilder<bool?> isPrecut;
        protected StatusFieldBuilder<int?> materialLeft;
        #endregion

        #region Info
        public const string IdInfo = "info";
        public const string IdVendorName = "vendor_name";
        public const string IdModelName = "model_name";
        public const string IdSerialNumber = "serial_number";
        public const string IdSupportedConnections = "supported_connections";

        private readonly StatusMapBuilder info;
        private readonly StatusFieldBuilder<string> vendorName;
        private readonly StatusFieldBuilder<string> modelName;
        private readonly StatusFieldBuilder<string> serialNumber;
        private readonly StatusFieldBuilder<List<string>> supportedConnections;
        #endregion

        #region Status
        public const string IdStatus = "status";
        public const string IdFirmwareVersion = "firmware_version";
        public const string IdIsConnectable = "is_connectable";
        public const string IdIsBusy = "is_busy";
        public const string IdCurrentConnections = "current_connections";

        private readonly StatusMapBuilder status;
        private readonly StatusFieldBuilder<string> firmwareVersion;
        private readonly StatusFieldBuilder<bool?> isConnectable;
        private readonly StatusFieldBuilder<bool?> isBusy;
        private readonly StatusFieldBuilder<List<string>> currentConnections;
        #endregion

        #region Notification
        public const string IdNotifications = "notifications";

        public const string IdErrorTrayIsOpen = "tray_is_open";
        public const string IdErrorMaterialInvalid = "material_invalid";
        public const string IdErrorScissor = "scissor_error";

        /// <summary>
        /// Holds the three notification fields. Neither they nor this array are listed in
        /// `LeafNodes` or `AllNodes`, so `FindNodeById` cannot find them, and request and cancel
        /// calls on their ids do nothing.
        /// </summary>
        protected StatusArrayBuilder notifications;

        protected StatusFieldBuilder<bool?> trayIsOpen;
        protected StatusFieldBuilder<bool?> scissorError;
        protected StatusFieldBuilder<bool?> materialInvalid;
        #endregion

        /// <summary>
        /// Raised from the background worker when a request update throws, including on
        /// cancellation. This is the only failure signal, because `RequestUpdate` returns before
        /// the work runs.
        /// </summary>
        public EventHandler<Exception> RequestUpdateError { get; set; }

        /// <summary>
        /// Leaves that the request path iterates in list order. A subtree update filters this list
        /// by id substring.
        /// </summary>
        public List<StatusNodeBuilder> LeafNodes { get; set; }

        /// <summary>
        /// Lookup table for `FindNodeById`. It holds every section and leaf except the notification
        /// nodes.
        /// </summary>
        public List<StatusNodeBuilder> AllNodes { get; set; }

        /// <summary>
        /// Maps node id to a cancel flag, where true means requests for that node stop. Entries
        /// exist only for nodes whose `isNotifiable` was not true when `InitAllNodes` ran.
        /// </summary>
        public ConcurrentDictionary<string, bool> RequestNodeCanceledMap { get; set; }

        /// <summary>
        /// Builds the sections, then fills the node lists and cancel map, then performs the first
        /// build. `Root` is only valid after all of these steps.
        /// </summary>
        public LanrotorAbstractStatus(LanrotorAbstractPrinter printer)
        {
            this.Printer = printer;

            // Priority and message-code values that are attached below as "priority" and
            // "message_code" properties of the notification fields.
            Int32 infoNotificationpriority = 1;
            Int32 trayIsOpenMessageCode = 101;

            Int32 materialInvalidPriority = 2;
            Int32 materialInvalidMessageCode = 103;

            Int32 scissorErrorPriority = 3;
            Int32 scissorErrorMessageCode = 102;

            root = new StatusMapBuilder(printer, IdRoot);

            #region Power
            power = new StatusMapBuilder(printer, IdPower, true);
            this.root.AddNode(IdPower, this.power);
            // Each id is built with `Join`, for example "power" + "battery_percentage" becomes
            // "power.battery_percentage". These strings must match the case labels in
            // `UpdateLeafNodeByAd` and `UpdateLeafNodeByRequestAsync`, or the leaf is never
            // updated.
            this.power.AddNode(IdBatteryPercentage, this.batteryPercentage = new StatusFieldBuilder<Decimal?>(printer, Join(IdPower, IdBatteryPercentage), true));
            this.power.AddNode(IdPowerConnected, this.powerConnected = new StatusFieldBuilder<bool?>(printer, Join(IdPower, IdPowerConnected), true));
            this.power.AddNode(IdBatteryType, this.batteryType = new StatusFieldBuilder<string>(printer, Join(IdPower, IdBatteryType), true));
            #endregion

            #region Materials
            this.materials = new StatusArrayBuilder(printer, IdMaterials);
            // The element's id includes the array id, "materials.povx_material", so substring
            // matching on "materials" also covers this map and its leaves.
            povxMaterial = new StatusMapBuilder(printer, Join(IdMaterials, IdPovxMaterial));
            this.materials.AddNode(this.povxMaterial);
            this.root.AddNode(IdMaterials, this.materials);
            povxMaterial.AddNode(IdPaperType, this.paperType = new StatusFieldBuilder<string>(printer, Join(IdMaterials, IdPovxMaterial, IdPaperType), false));
            povxMaterial.AddNode(IdPaperWidth, this.paperWidth = new StatusFieldBuilder<float?>(printer, Join(IdMaterials, IdPovxMaterial, IdPaperWidth), false));
            povxMaterial.AddNode(IdPaperColor, this.paperColor = new StatusFieldBuilder<string>(printer, Join(IdMaterials, IdPovxMaterial, IdPaperColor), false));
            povxMaterial.AddNode(IdRibbonColor, this.ribbonColor = new StatusFieldBuilder<string>(printer, Join(IdMaterials, IdPovxMaterial, IdRibbonColor), false));
            povxMaterial.AddNode(IdOrderNumber, this.orderNumber = new StatusFieldBuilder<string>(printer, Join(IdMaterials, IdPovxMaterial, IdOrderNumber), true));
            povxMaterial.AddNode(IdIsPrecut, this.isPrecut = new StatusFieldBuilder<bool?>(printer, Join(IdMaterials, IdPovxMaterial, IdIsPrecut), true));
            povxMaterial.AddNode(IdMaterialLeft, this.materialLeft = new StatusFieldBuilder<int?>(printer, Join(IdMaterials, IdPovxMaterial, IdMaterialLeft), true));
            #endregion

            #region Info
            this.info = new StatusMapBuilder(printer, IdInfo, false);
            this.root.AddNode(IdInfo, this.info);
            this.info.AddNode(IdVendorName, this.vendorName = new StatusFieldBuilder<string>(printer, Join(IdInfo, IdVendorName), false));
            this.info.AddNode(IdModelName, this.modelName = new StatusFieldBuilder<string>(printer, Join(IdInfo, IdModelName), false));
            this.info.AddNode(IdSerialNumber, this.serialNumber = new StatusFieldBuilder<string>(printer, Join(IdInfo, IdSerialNumber), false));
            this.info.AddNode(IdSupportedConnections, this.supportedConnections = new StatusFieldBuilder<List<string>>(printer, Join(IdInfo, IdSupportedConnections), false));
            #endregion

            #region Status
            this.status = new StatusMapBuilder(printer, IdStatus, false);
            this.root.AddNode(IdStatus, this.status);
            this.status.AddNode(IdFirmwareVersion, this.firmwareVersion = new StatusFieldBuilder<string>(printer, Join(IdStatus, IdFirmwareVersion), false));
            this.status.AddNode(IdIsConnectable, this.isConnectable = new StatusFieldBuilder<bool?>(printer, Join(IdStatus, IdIsConnectable), true));
            this.status.AddNode(IdIsBusy, this.isBusy = new StatusFieldBuilder<bool?>(printer, Join(IdStatus, IdIsBusy), true));
            this.status.AddNode(IdCurrentConnections, this.currentConnections = new StatusFieldBuilder<List<string>>(printer, Join(IdStatus, IdCurrentConnections), false));
            #endregion

            #region Notification
            this.notifications = new StatusArrayBuilder(printer, IdNotifications, true);
            this.root.AddNode(IdNotifications, this.notifications);
            // Each notification is built the same way: create the field, chain its display
            // properties, add it to the array, and mark it removed. It stays in that state until
            // `MarkNotificationIsRemoved` changes it.
            this.trayIsOpen = new StatusFieldBuilder<bool?>(printer, Join(IdNotifications, IdErrorTrayIsOpen), true);
            this.trayIsOpen.AddProperty("priority", (decimal)infoNotificationpriority)
                           .AddProperty("message_code", (decimal)trayIsOpenMessageCode)
                           .AddProperty("message", "Printer tray is open, insert material and close tray to continue printing")
                           .AddProperty("message_res", "povx.status.notifications.tray_is_open");
            this.notifications.AddNode(this.trayIsOpen);
            this.trayIsOpen.SetRemoved(true);

            this.materialInvalid = new StatusFieldBuilder<bool?>(printer, Join(IdNotifications, IdErrorMaterialInvalid), true);
            this.materialInvalid.AddProperty("priority", (decimal)materialInvalidPriority)
                                .AddProperty("message_code", (decimal)materialInvalidMessageCode)
                                .AddProperty("message", "Material is invalid, insert correct material and close tray to continue printing")
                                .AddProperty("message_res", "povx.status.notifications.material_invalid");
            this.notifications.AddNode(this.materialInvalid);
            this.materialInvalid.SetRemoved(true);

            this.scissorError = new StatusFieldBuilder<bool?>(printer, Join(IdNotifications, IdErrorScissor), true);
            this.scissorError.AddProperty("priority", (decimal)scissorErrorPriority)
                             .AddProperty("message_code", (decimal)scissorErrorMessageCode)
                             .AddProperty("message", "Scissor error")
                             .AddProperty("message_res", "povx.status.notifications.scissor_error")
                             .AddProperty("show_support_contacts", (bool?)true);
            this.notifications.AddNode(this.scissorError);
            this.scissorError.SetRemoved(true);
            #endregion

            // The lists must be filled before anything calls `FindNodeById` or
            // `RequestNodeCanceledMap`. `RestoreStatusValues` marks the three notifications
            // removed a second time.
            InitLeafNodes();
            InitAllNodes();
            RestoreStatusValues();

            // The constructor builds with false, while `PublishChanges` builds with true.
            this.Root = this.root.Build(false) as IStatusMap;
        }

        /// <summary>
        /// Lists the eighteen fields of the power, materials, info and status sections. The section
        /// nodes and notifications are not included, so update loops only ever touch real values.
        /// </summary>
        private void InitLeafNodes()
        {
            this.LeafNodes = new List<StatusNodeBuilder>();
            this.LeafNodes.Add(this.powerConnected);
            this.LeafNodes.Add(this.batteryPercentage);
            this.LeafNodes.Add(this.batteryType);
            this.LeafNodes.Add(this.paperType);
            this.LeafNodes.Add(this.paperWidth);
            this.LeafNodes.Add(this.paperColor);
            this.LeafNodes.Add(this.ribbonColor);
            this.LeafNodes.Add(this.orderNumber);
            this.LeafNodes.Add(this.isPrecut);
            this.LeafNodes.Add(this.materialLeft);
            this.LeafNodes.Add(this.vendorName);
            this.LeafNodes.Add(this.modelName);
            this.LeafNodes.Add(this.serialNumber);
            this.LeafNodes.Add(this.supportedConnections);
            this.LeafNodes.Add(this.firmwareVersion);
            this.LeafNodes.Add(this.isConnectable);
            this.LeafNodes.Add(this.isBusy);
            this.LeafNodes.Add(this.currentConnections);

        }

        /// <summary>
        /// Also recreates the cancel map, so calling this again would reset every cancel flag to
        /// false.
        /// </summary>
        private void InitAllNodes()
        {
            this.AllNodes = new List<StatusNodeBuilder>();
            this.RequestNodeCanceledMap = new ConcurrentDictionary<string, bool>();
            this.AllNodes.Add(this.root);

            this.AllNodes.Add(this.power);
            this.AllNodes.Add(this.powerConnected);
            this.AllNodes.Add(this.batteryPercentage);
            this.AllNodes.Add(this.batteryType);

            this.AllNodes.Add(this.materials);
            this.AllNodes.Add(this.povxMaterial);
            this.AllNodes.Add(this.paperType);
            this.AllNodes.Add(this.paperWidth);
            this.AllNodes.Add(this.paperColor);
            this.AllNodes.Add(this.ribbonColor);
            this.AllNodes.Add(this.orderNumber);
            this.AllNodes.Add(this.isPrecut);
            this.AllNodes.Add(this.materialLeft);

            this.AllNodes.Add(this.info);
            this.AllNodes.Add(this.vendorName);
            this.AllNodes.Add(this.modelName);
            this.AllNodes.Add(this.serialNumber);
            this.AllNodes.Add(this.supportedConnections);

            this.AllNodes.Add(this.status);
            this.AllNodes.Add(this.firmwareVersion);
            this.AllNodes.Add(this.isConnectable);
            this.AllNodes.Add(this.isBusy);
            this.AllNodes.Add(this.currentConnections);

            foreach (var node in AllNodes)
            {
                // `isNotifiable` is a `bool?`, so both false and null get an entry here. `TryAdd`
                // skips an id that is already present.
                if (node.isNotifiable != true)
                {
                    this.RequestNodeCanceledMap.TryAdd(node.id, false);
                }
            }
        }

        /// <summary>
        /// Returns the three notification fields to the removed state.
        /// </summary>
        private void RestoreStatusValues()
        {
            trayIsOpen.SetRemoved(true);
            materialInvalid.SetRemoved(true);
            scissorError.SetRemoved(true);
        }

        /// <summary>
        /// Example: `Join("materials", "povx_material", "paper_width")` returns
        /// "materials.povx_material.paper_width".
        /// </summary>
        private string Join(params string[] ids)
        {
            return String.Join(".", ids);
        }

        /// <summary>
        /// Allows one update at a time. Concurrent `RequestUpdate` calls queue here, so their
        /// printer requests never interleave.
        /// </summary>
        private readonly SemaphoreSlim syncSemaphore = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Shape of the printer getters passed to `RequestAndUpdateAsync` for retries.
        /// </summary>
        private delegate T RequestApiDelegate<T>();

        /// <summary>
        /// Returns false when the id is unknown, when it names a notifiable node, or when flag
        /// marking throws. Otherwise it returns true.
        /// </summary>
        public bool CancelUpdate(string id)
        {
            return MarkRequestCanceled(id, true);
        }

        /// <summary>
        /// Sets the cancel flag for one node or a whole subtree. It is called with true by
        /// `CancelUpdate` and with false by the worker before each update.
        /// </summary>
        private bool MarkRequestCanceled(string id, bool isCanceled)
        {
            var node = FindNodeById(id);
            if (node != null && node.isNotifiable != true)
            {
                try
                {
                    if (id == IdRoot)//cancel all
                    {
                        foreach (var keyPair in RequestNodeCanceledMap)
                        {
                            // `TryUpdate` writes only when the stored value is the opposite of the
                            // target. Entries already in the target state stay as they are, and
                            // the ignored return value covers that case.
                            RequestNodeCanceledMap.TryUpdate(keyPair.Key, isCanceled, !isCanceled);
                        }
                    }
                    else if (node.GetType() == typeof(StatusMapBuilder) || node.GetType() == typeof(StatusArrayBuilder))
                    {
                        foreach (var keyPair in RequestNodeCanceledMap)
                        {
                            if (keyPair.Key.Contains(node.id))
                            {
                                RequestNodeCanceledMap.TryUpdate(keyPair.Key, isCanceled, !isCanceled);
                            }
                        }
                    }
                    else
                    {
                        // Only an explicit false passes here. A leaf with a null `isNotifiable`
                        // gets through the outer check but its flag is left unchanged.
                        if (node.isNotifiable == false)
                        {
                            RequestNodeCanceledMap.TryUpdate(node.id, isCanceled, !isCanceled);
                        }
                    }
                }
                catch (Exception e)
                {
                    // Any failure while walking the map turns into a false return instead of an
                    // exception.
                    PLog.E(e?.ToString() ?? "");
                    return false;
                }

                return true;
            }
            else
            {
                return false;
            }

        }

        /// <summary>
        /// Uses null-conditional invoke, so raising with no subscribers does nothing.
        /// </summary>
        private void OnReqestUpdateError(Exception e)
        {
            RequestUpdateError?.Invoke(this, e);
        }

        /// <summary>
        /// Takes the id as `object` and casts it to `string`. A non-string id throws, and the catch
        /// below reports it through the event.
        /// </summary>
        private async Task WorkThreadForRequestUpdateAsync(object Id)
        {
            try
            {
                string id = (string)Id;
                //find node
                var node = FindNodeById(id);
                if (node != null && node.isNotifiable != true)
                {
                    // The semaphore is awaited only after the node is found, so unknown or
                    // notifiable ids return at once and do not queue.
                    await syncSemaphore.WaitAsync();

                    try
                    {
                        // When the printer is not connected, the worker only logs a warning.
                        // Nothing is updated, published or raised.
                        if (Printer.ConnectionModule.IsConnected)
                        {
                            // Clears the cancel flags of the requested subtree first, so an
                            // earlier `CancelUpdate` does not block this new request. A cancel
                            // issued while the update runs still takes effect.
                            MarkRequestCanceled(id, false);

                            // If any leaf update throws, `PublishChanges` is skipped and leaves
                            // set before the throw stay unpublished until a later publish.
                            await UpdateRequestNodesAsync(id, node);

                            PublishChanges();
                        }
                        else
                        {
                            PLog.W("Can not connect to the Printer:" + Printer.Name + "," + Printer.Address);
                        }
                    }
                    finally
                    {
                        syncSemaphore.Release();
                    }
                }
            }
            catch (Exception e)
            {
                PLog.E(e?.ToString() ?? "");
                OnReqestUpdateError(e);
            }

        }

        /// <summary>
        /// Implemented by each printer type to switch a node between notified and requested
        /// updates.
        /// </summary>
        public abstract bool SetNotify(string id, bool notify);

        /// <summary>
        /// Fire-and-forget: the method always returns true at once. Results arrive through `Root`
        /// after a publish, and failures through `RequestUpdateError`.
        /// </summary>
        public bool RequestUpdate(string id)
        {
            Task.Run(async () =>
            {
                await WorkThreadForRequestUpdateAsync(id);
            });

            return true;
        }

        /// <summary>
        /// Compares the id against the section id joined directly to the notification id. Each
        /// branch acts only when that notification's `isNotifiable` is exactly true.
        /// </summary>
        public void MarkNotificationIsRemoved(string id, bool isRemoved)
        {
            switch (id)
            {
                case IdNotifications + IdErrorTrayIsOpen:
                    if (this.trayIsOpen.isNotifiable == true)
                    {
                        // The value is the inverse of the removed state. A notification that is
                        // shown (not removed) holds true.
                        this.trayIsOpen.SetValue(!isRemoved);
                        this.trayIsOpen.SetRemoved(isRemoved);
                    }
                    break;
                case IdNotifications + IdErrorMaterialInvalid:
                    if (this.materialInvalid.isNotifiable == true)
                    {
                        this.materialInvalid.SetValue(!isRemoved);
                        this.materialInvalid.SetRemoved(isRemoved);
                    }
                    break;
                case IdNotifications + IdErrorScissor:
                    if (this.scissorError.isNotifiable == true)
                    {
                        this.scissorError.SetValue(!isRemoved);
                        this.scissorError.SetRemoved(isRemoved);
                    }
                    break;
            }
        }

        /// <summary>
        /// Callers that change builders directly, such as `UpdateLeafNodeByAd`, must call this
        /// before the change appears in `Root`.
        /// </summary>
        public void PublishChanges()
        {
            this.Root = this.root.Build(true) as IStatusMap;
        }

        /// <summary>
        /// Awaits leaves one by one, so the first exception, such as a cancellation, stops the
        /// remaining leaves in the loop.
        /// </summary>
        private async Task UpdateRequestNodesAsync(string id, StatusNodeBuilder node)
        {
            if (id == IdRoot)//update all
            {
                foreach (var leaf in this.LeafNodes)
                {
                    // Only leaves with `isNotifiable` explicitly false are requested. Null and
                    // true are skipped.
                    if (leaf.isNotifiable == false)
                    {
                        await UpdateLeafNodeByRequestAsync(leaf);
                    }
                }
            }
            else if (node.GetType() == typeof(StatusMapBuilder) || node.GetType() == typeof(StatusArrayBuilder))
            {
                foreach (var leaf in this.LeafNodes)
                {
                    // Substring match on the section id. For example, "info" selects
                    // "info.vendor_name", "info.model_name", "info.serial_number" and
                    // "info.supported_connections".
                    if (leaf.id.Contains(node.id))
                    {
                        if (leaf.isNotifiable == false)
                        {
                            await UpdateLeafNodeByRequestAsync(leaf);
                        }
                    }
                }
            }
            else
            {
                if (node.isNotifiable == false)
                {
                    await UpdateLeafNodeByRequestAsync(node);
                }
            }


        }

        /// <summary>
        /// Maps advertisement fields onto the matching leaves. Ids without a case, such as paper
        /// type, are ignored. It does not publish, so `PublishChanges` must follow.
        /// </summary>
        public void UpdateLeafNodeByAd(StatusNodeBuilder leafNode, AdCustomData adCustomData)
        {
            switch (leafNode.id)
            {
                case IdPower + "." + IdBatteryPercentage:
                    this.UpdateLeafNodeByAd(leafNode, adCustomData, (Decimal?)adCustomData.PowerStatus.BatteryCapacity);
                    break;
                case IdPower + "." + IdPowerConnected:
                    this.UpdateLeafNodeByAd(leafNode, adCustomData, (Boolean?)adCustomData.PowerStatus.AdapterInUse);
                    break;
                case IdPower + "." + IdBatteryType:
                    // The dry battery takes precedence over the Li battery. If neither flag is
                    // set, the value is `NoBattery`.
                    this.UpdateLeafNodeByAd(leafNode, adCustomData, adCustomData.PowerStatus.DryBatteryInUse ? BatteryEnum.DryBattery.ToString() : (adCustomData.PowerStatus.LiBatteryInUse ? BatteryEnum.LiBattery.ToString() : BatteryEnum.NoBattery.ToString()));
                    break;
                case IdMaterials + "." + IdPovxMaterial + "." + IdOrderNumber:
                    this.UpdateLeafNodeByAd(leafNode, adCustomData, (String)adCustomData.ArtNoStatus.ArtNo);
                    break;
                case IdMaterials + "." + IdPovxMaterial + "." + IdIsPrecut:
                    this.UpdateLeafNodeByAd(leafNode, adCustomData, (Boolean?)adCustomData.MaterialLeftStatus.IsDieCuttingLabel);
                    break;
                case IdMaterials + "." + IdPovxMaterial + "." + IdMaterialLeft:
                    this.UpdateLeafNodeByAd(leafNode, adCustomData, (Int32?)adCustomData.MaterialLeftStatus.Length);
                    break;
                case IdStatus + "." + IdIsConnectable:
                    this.UpdateLeafNodeByAd(leafNode, adCustomData, (Boolean?)adCustomData.IsConnectable);
                    break;
                case IdStatus + "." + IdIsBusy:
                    IConnectionManager connectionManager = Printer.ConnectionManager;
                    bool success = false;
                    // Not connectable, not connected here and no recent own connection: another host holds the printer
                    if (!adCustomData.IsConnectable)
                    {
                        // Example: last connected at 10000 ms, now 11500 ms. Then 12000 < 11500 is
                        // false, so busy is false. At 12500 ms it is true, provided the printer is
                        // not connected here. A connectable advertisement always gives false.
                        success = !connectionManager.IsConnected && connectionManager.LastConnectedTimestamp + 2000 < new TimestampGenerator().GetUtcTimestampMs();
                    }
                    this.UpdateLeafNodeByAd(leafNode, adCustomData, (Boolean?)success);
                    break;
            }
        }

        /// <summary>
        /// Update leafnode by requesting the value from the printer
        /// </summary>
        /// <param name="leafNode"></param>
        public async Task UpdateLeafNodeByRequestAsync(StatusNodeBuilder leafNode)
        {
            // `ContainsKey` comes first, so a leaf without a map entry skips the cancel check
            // instead of throwing on the indexer.
            if (this.RequestNodeCanceledMap.ContainsKey(leafNode.id) && this.RequestNodeCanceledMap[leafNode.id])
            {
                PLog.I("Request " + leafNode.id + " of " + Printer.Name + "," + Printer.Address + " is canceled.");
                throw new LanrotorException("Request update failed");
            }

            // Number of retries after the initial call, so a field can be requested up to six
            // times.
            int tryRequestTimes = 5;

            switch (leafNode.id)
            {
                case IdMaterials + "." + IdPovxMaterial + "." + IdPaperType:
                    string paperType = await Printer.GetPaperTypeStringAsync();
                    // Each field has its own value meaning a failed read: the enum's Invalid name
                    // for paper type and the colors, -1 for width, and null for the info fields,
                    // firmware version and connections.
                    paperType = await RequestAndUpdateAsync<string>(paperType, MaterialTypeEnum.Invalid.ToString(), tryRequestTimes, leafNode, "PaperType", Printer.GetPaperTypeStringAsync);

                    PLog.I("Request Paper type of " + Printer.Name + "," + Printer.Address + " is " + paperType.ToString());
                    break;

                case IdMaterials + "." + IdPovxMaterial + "." + IdPaperWidth:
                    float? width = await Printer.GetPaperWidthAsync();
                    // The -1 converts to `float?`, so a width of exactly -1 counts as a failed
                    // read.
                    width = await RequestAndUpdateAsync<float?>(width, -1, tryRequestTimes, leafNode, "PaperWidth", async () => await Printer.GetPaperWidthAsync());

                    PLog.I("Request Paper Width of " + Printer.Name + "," + Printer.Address + " is " + width.ToString());
                    break;
                case IdMaterials + "." + IdPovxMaterial + "." + IdPaperColor:
                    string paperColor = await Printer.GetPaperColorStringAsync();
                    paperColor = await RequestAndUpdateAsync<string>(paperColor, MaterialColorEnum.Invalid.ToString(), tryRequestTimes, leafNode, "PaperColor", Printer.GetPaperColorStringAsync);

                    PLog.I("Request Paper Color of " + Printer.Name + "," + Printer.Address + " is " + paperColor.ToString());
                    break;
                case IdMaterials + "." + IdPovxMaterial + "." + IdRibbonColor:
                    string ribbonColor = await Printer.GetRibbonColorStringAsync();
                    ribbonColor = await RequestAndUpdateAsync<string>(ribbonColor, MaterialColorEnum.Invalid.ToString(), tryRequestTimes, leafNode, "RibbonColor", Printer.GetRibbonColorStringAsync);

                    PLog.I("Request Ribbon Color of " + Printer.Name + "," + Printer.Address + " is " + ribbonColor.ToString());
                    break;
                case IdInfo + "." + IdVendorName:
                    string venderName = await Printer.GetVendorNameAsync();
                    venderName = await RequestAndUpdateAsync<string>(venderName, null, tryRequestTimes, leafNode, "VendorName", Printer.GetVendorNameAsync);

                    PLog.I("Request Vendor Name of " + Printer.Name + "," + Printer.Address + " is " + venderName);
                    break;
                case IdInfo + "." + IdModelName:
                    string modelName = await Printer.GetModelNameAsync();
                    modelName = await RequestAndUpdateAsync<string>(modelName, null, tryRequestTimes, leafNode, "ModelName", Printer.GetModelNameAsync);

                    PLog.I("Request Model Name of " + Printer.Name + "," + Printer.Address + " is " + modelName);
                    break;
                case IdInfo + "." + IdSerialNumber:
                    string serialNumber = await Printer.GetSerialNumberAsync();
                    serialNumber = await RequestAndUpdateAsync<string>(serialNumber, null, tryRequestTimes, leafNode, "SerialNumber", Printer.GetSerialNumberAsync);

                    PLog.I("Request Material Serial Number of " + Printer.Name + "," + Printer.Address + " is " + serialNumber);
                    break;
                case IdInfo + "." + IdSupportedConnections:
                    List<string> supportedConnections = await Printer.GetSupportedConnectionsAsync();
                    supportedConnections = await RequestAndUpdateAsync<List<string>>(supportedConnections, null, tryRequestTimes, leafNode, "SupportedConnections", Printer.GetSupportedConnectionsAsync);

                    // Uses `?.` because after exhausting the retries the invalid value null is
                    // returned.
                    PLog.I("Request Supported Connections of " + Printer.Name + "," + Printer.Address + " is " + supportedConnections?.ToString());
                    break;
                case IdStatus + "." + IdFirmwareVersion:
                    string firmwareVersion = await Printer.GetFirmwareVersionAsync();
                    firmwareVersion = await RequestAndUpdateAsync<string>(firmwareVersion, null, tryRequestTimes, leafNode, "FirmwareVersion", Printer.GetFirmwareVersionAsync);

                    PLog.I("Request Firmware Version of " + Printer.Name + "," + Printer.Address + " is " + firmwareVersion);
                    break;
                case IdStatus + "." + IdCurrentConnections:
                    List<string> currentConnections = await Printer.GetCurrentConnectionsAsync();
                    currentConnections = await RequestAndUpdateAsync<List<string>>(currentConnections, null, tryRequestTimes, leafNode, "CurrentConnections", Printer.GetCurrentConnectionsAsync);

                    PLog.I("Request Current Connections of " + Printer.Name + "," + Printer.Address + " is " + currentConnections?.ToString());
                    break;
            }


        }

        /// <summary>
        /// A null result is never rejected here and is written as is. A non-null result equal to
        /// the invalid marker throws instead.
        /// </summary>
        private void ExecuteUpdateLeafNode<T>(StatusNodeBuilder leafNode, T requestResult, T invalidResult)
        {
            if (requestResult != null && requestResult.Equals(invalidResult))
            {
                throw new LanrotorException("Request update failed");
            }
            UpdateLeafNodeByRequest<T>(leafNode, requestResult);
        }

        /// <summary>
        /// Example with a width returning -1 every time: the loop logs with a count of 5,
        /// decrements to 4 and calls again, and so on down to 0. It then returns -1 without
        /// throwing or touching the node. A valid result at any point ends the loop and is written
        /// to the leaf.
        /// </summary>
        private async Task<T> RequestAndUpdateAsync<T>(T requestResult, T invalidResult, int tryRequestTimes, StatusNodeBuilder leafNode, string actionName, RequestApiDelegate<Task<T>> requestMethod)
        {
            // If request value equals the invalid value, try requesting again
            while (EqualityComparer<T>.Default.Equals(requestResult, invalidResult))
            {
                PLog.I("Get " + actionName + " timeout, Try count left:" + tryRequestTimes.ToString());
                if (tryRequestTimes == 0)
                {
                    return invalidResult;
                }

                // Reads the flag set by `CancelUpdate`, so a cancel takes effect between retries.
                // It returns the invalid value quietly instead of throwing.
                if (this.RequestNodeCanceledMap[leafNode.id])
                {
                    PLog.I("Get " + actionName + " has been canceled manually for requesting value of" + leafNode.id);
                    return invalidResult;
                }

                --tryRequestTimes;
                requestResult = await requestMethod();
            }

            ExecuteUpdateLeafNode<T>(leafNode, requestResult, invalidResult);

            return requestResult;
        }


        /// <summary>
        /// Update leafnode 
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="leafNode"></param>
        /// <param name="data"></param>
        public void UpdateLeafNodeByRequest<T>(StatusNodeBuilder leafNode, T data)
        {
            // The pattern match needs the exact generic type. A `T` that differs from the field's
            // type, such as `float` for a `float?` field, leaves the node unchanged.
            if (leafNode is StatusFieldBuilder<T> leaf)
            {
                leaf.SetValue(data);
            }
        }

        /// <summary>
        /// Update leafnode through ad
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="leafNode"></param>
        /// <param name="adCustomData"></param>
        /// <param name="data"></param>
        private void UpdateLeafNodeByAd<T>(StatusNodeBuilder leafNode, AdCustomData adCustomData, T data)
        {
            // Advertisement values are written only when the advertisement's error status reports
            // them valid. Otherwise the previous value stays.
            if (leafNode is StatusFieldBuilder<T> leaf && adCustomData.ErrorStatus.StatusValid)
            {
                leaf.SetValue(data);
            }
        }

        /// <summary>
        /// Linear search over `AllNodes` that returns the first node with an equal id, or null when
        /// none matches, including every notification id.
        /// </summary>
        protected StatusNodeBuilder FindNodeById(string id)
        {
            StatusNodeBuilder node = null;
            foreach (var tmp in AllNodes)
            {
                if (tmp.id == id)
                {
                    node = tmp;
                    break;
                }
            }
            return node;
        }
    }
}
