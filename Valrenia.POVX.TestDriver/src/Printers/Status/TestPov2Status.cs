/*
 * Models a test printer's status as a tree of builders (device info, live status, power, one
 * loaded material, and four notification entries) addressed by dotted ids such as
 * "power.battery_percentage". The constructor builds the tree, seeds starting values and takes a
 * first snapshot into Root, then registers the leaf ids, a publish callback and a raw-update
 * callback with the optional IStatusUpdateHandler. Values come back through OnRawUpdate, which
 * writes them into the matching field builders, and Root is only rebuilt when the handler calls
 * PublishChanges. The request, cancel and notify methods expand an id to its subtree and forward
 * each node's key to the handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using status = Valrenia.POVX.Printers.Status;

namespace Valrenia.POVX.TestDriver.Printers.Status
{
    internal class TestPov2Status : status.IStatus, status.IDebugStatus
    {
        /// <summary>
        /// Top of the builder tree; every id lookup and both Build calls start here.
        /// </summary>
        private readonly status.StatusMapBuilder root;

        /// <summary>
        /// Builders are kept in fields so RestoreStatusValues and OnBatteryUpdated can reach them
        /// directly, without searching the tree by id.
        /// </summary>
        private readonly status.StatusMapBuilder info;
        private readonly status.StatusFieldBuilder<string> vendorName;
        private readonly status.StatusFieldBuilder<string> modelName;
        private readonly status.StatusFieldBuilder<string> serialNumber;
        private readonly status.StatusFieldBuilder<IReadOnlyList<string>> supportedConnections;

        private readonly status.StatusMapBuilder status;
        private readonly status.StatusFieldBuilder<string> firmwareVersion;
        private readonly status.StatusFieldBuilder<bool?> isConnectable;
        private readonly status.StatusFieldBuilder<bool?> isBusy;
        private readonly status.StatusFieldBuilder<IReadOnlyList<string>> currentConnections;
        
        private readonly status.StatusMapBuilder power;
        private readonly status.StatusFieldBuilder<decimal?> batteryPercentage;
        private readonly status.StatusFieldBuilder<bool?> powerConnected;
        private readonly status.StatusFieldBuilder<string> batteryType;

        /// <summary>
        /// An array builder holding a single map entry, whose leaves get three-part ids such as
        /// "materials.povx_material.paper_type".
        /// </summary>
        private readonly status.StatusArrayBuilder materials;
        private readonly status.StatusMapBuilder povxMaterial;
        private readonly status.StatusFieldBuilder<string> materialOrderNumber;
        private readonly status.StatusFieldBuilder<bool?> isPrecutMaterial;
        private readonly status.StatusFieldBuilder<int?> materialLeft;
        private readonly status.StatusFieldBuilder<string> paperType;
        private readonly status.StatusFieldBuilder<int?> paperWidth;
        private readonly status.StatusFieldBuilder<string> paperColor;
        private readonly status.StatusFieldBuilder<string> ribbonColor;

        /// <summary>
        /// Notification entries are object-typed fields that carry their data as properties, and
        /// they are shown or hidden through SetRemoved rather than holding a value.
        /// </summary>
        private readonly status.StatusArrayBuilder notifications;
        private readonly status.StatusFieldBuilder<object> trayIsOpen;
        private readonly status.StatusFieldBuilder<object> scissorError;
        private readonly status.StatusFieldBuilder<object> materialError;
        private readonly status.StatusFieldBuilder<object> batteryLow;

        /// <summary>
        /// May be null; each forwarding method then does nothing or returns false, and no raw
        /// updates ever arrive.
        /// </summary>
        private readonly IStatusUpdateHandler updateHandler;

        /// <summary>
        /// Single path segments; the full ids used as keys are built from them with Join.
        /// </summary>
        private const string IdRoot = "root";

        private const string IdInfo = "info";
        private const string IdVendorName = "vendor_name";
        private const string IdModelName = "model_name";
        private const string IdSerialNumber = "serial_number";
        private const string IdSupportedConnections = "supported_connections";

        private const string IdStatus = "status";
        private const string IdFwVersion = "firmware_version";
        private const string IdConnectable = "is_connectable";
        private const string IdBusy = "is_busy";
        private const string IdCurrentConnections = "current_connections";

        private const string IdPower = "power";
        private const string IdBattery = "battery_percentage";
        private const string IdPowerConnected = "power_connected";
        private const string IdBatteryType = "battery_type";

        private const string IdMaterials = "materials";
        private const string IdPovxMaterial = "povx_material";
        private const string IdOrderNumber = "order_number";
        private const string IdIsPrecut = "is_precut";
        private const string IdMaterialLeft = "material_left";
        private const string IdPaperType = "paper_type";
        private const string IdPaperWidth = "paper_width";
        private const string IdPaperColor = "paper_color";
        private const string IdRibbonColor = "ribbon_color";

        private const string IdNotifications = "notifications";
        private const string IdErrorTrayIsOpen = "tray_is_open";
        private const string IdScissorError = "scissor_error";
        private const string IdMaterialError = "material_error";
        private const string IdErrorBatteryLow = "battery_low";

        /// <summary>
        /// Snapshot of the tree as of the last Build; changes made to the builders stay hidden here
        /// until PublishChanges runs.
        /// </summary>
        public status.IStatusMap Root { get; private set; }

        /// <summary>
        /// Returns a fresh dictionary of the nodes under id, keyed as root.ListSubtreeNodes fills
        /// it; with leavesOnly set, only leaf nodes are collected.
        /// </summary>
        private Dictionary<string, status.StatusNodeBuilder> ListSubtreeNodes(string id, bool leavesOnly = false)
        {
            var builders = new Dictionary<string, status.StatusNodeBuilder>();
            root.ListSubtreeNodes(builders, id, false, leavesOnly);
            return builders;
        }

        /// <summary>
        /// Sends a one-off update request for every node under id, so asking for "power" covers all
        /// three power fields; returns true if the handler accepted any of them.
        /// </summary>
        public bool RequestUpdate(string id)
        {
            if (updateHandler == null)
                return false;

            bool ret = false;
            var builders = ListSubtreeNodes(id);
            foreach (var builder in builders)
            {
                // Skips nodes whose isNotifiable is true; nodes where it is false or null are
                // requested.
                if (builder.Value.isNotifiable != true)
                    ret |= updateHandler.OnRequestedUpdate(builder.Key);
            }
            return ret;
        }

        /// <summary>
        /// Mirrors RequestUpdate with the same node filter, cancelling instead of requesting.
        /// </summary>
        public bool CancelUpdate(string id)
        {
            if (updateHandler == null)
                return false;

            bool ret = false;
            var builders = ListSubtreeNodes(id);
            foreach (var builder in builders)
            {
                if (builder.Value.isNotifiable != true)
                    ret |= updateHandler.OnCancelUpdate(builder.Key);
            }
            return ret;
        }

        /// <summary>
        /// Applies the opposite filter to the two methods above: nodes whose isNotifiable is true
        /// or null are forwarded, and only those marked false are skipped.
        /// </summary>
        public bool SetNotify(string id, bool notify)
        {
            if (updateHandler == null)
                return false;

            bool ret = false;
            var builders = ListSubtreeNodes(id);
            foreach (var builder in builders)
            {
                if (builder.Value.isNotifiable != false)
                    ret |= updateHandler.OnSetNotify(builder.Key, notify);
            }
            return ret;
        }

        /// <summary>
        /// Queues a value with the handler instead of writing the builder; it reaches the tree only
        /// if the handler later passes it back through OnRawUpdate.
        /// </summary>
        public void SetNextUpdateValue<T>(string id, T value)
        {
            updateHandler?.SetRawUpdateValue(id, value);
        }

        /// <summary>
        /// Entry point for values delivered by the handler; it only updates builders, and Root is
        /// unchanged until PublishChanges.
        /// </summary>
        public void OnRawUpdate(string id, status.IStatusValue value, long updateTime)
        {
            // Battery updates take their own path so the low-battery notification follows the
            // percentage; a value that is not a StatusValue<decimal?> arrives there as null.
            if (id == Join(IdPower, IdBattery))
            {
                OnBatteryUpdated((value as status.StatusValue<decimal?>)?.Value, updateTime);
                return;
            }

            // Only leaves receive values, so an id naming a map applies the same value to every
            // leaf of matching type under it.
            var builders = ListSubtreeNodes(id, true);
            foreach (var builder in builders)
            {
                // A null value only refreshes the sync time, and then only for the first leaf
                // listed, because the loop breaks.
                if (value == null)
                {
                    builder.Value?.SetLastSyncTime(updateTime);
                    break;
                }

                // Value types with no case here, such as IReadOnlyList<string>, leave every
                // builder untouched.
                switch (value)
                {
                    // The as-cast yields null when the leaf has a different value type, so that
                    // leaf is skipped without error.
                    case status.StatusValue<int?> val:
                        (builder.Value as status.StatusFieldBuilder<int?>)?
                            .SetValue(val.Value)
                            .SetLastSyncTime(updateTime);
                        break;
                    case status.StatusValue<decimal?> val:
                        (builder.Value as status.StatusFieldBuilder<decimal?>)?
                            .SetValue(val.Value)
                            .SetLastSyncTime(updateTime);
                        break;
                    case status.StatusValue<string> val:
                        (builder.Value as status.StatusFieldBuilder<string>)?
                            .SetValue(val.Value)
                            .SetLastSyncTime(updateTime);
                        break;
                    // A bool on a non-bool leaf toggles its presence: true or null shows it and
                    // false removes it, so "notifications.tray_is_open" set to true makes that
                    // notification appear.
                    case status.StatusValue<bool?> val:
                        if (builder.Value is status.StatusFieldBuilder<bool?> b)
                            b.SetValue(val.Value)
                                .SetLastSyncTime(updateTime);
                        else
                            builder.Value?.SetRemoved(val.Value == false)
                                .SetLastSyncTime(updateTime);
                        break;
                }
            }
        }

        /// <summary>
        /// Passes the function and flag to the handler unchanged and returns this so calls can be
        /// chained.
        /// </summary>
        public status.IDebugStatus SetTimeConditionalValue(string id, Func<int, int, status.IStatusValue> valueFunc, bool? notifiable)
        {
            updateHandler?.SetTimeConditionalValue(id, valueFunc, notifiable);
            return this;
        }

        /// <summary>
        /// The order matters: the handler must be stored before RestoreStatusValues, because
        /// seeding queues values through it.
        /// </summary>
        public TestPov2Status(POVX.Printers.IPrinter printer, IStatusUpdateHandler updateHandler)
        {
            this.root = new status.StatusMapBuilder(printer, IdRoot);

            this.root.AddNode(IdInfo, this.info = new status.StatusMapBuilder(printer, IdInfo, false));
            this.info.AddNode(IdVendorName, this.vendorName = new status.StatusFieldBuilder<string>(printer, Join(IdInfo, IdVendorName), false));
            this.info.AddNode(IdModelName, this.modelName = new status.StatusFieldBuilder<string>(printer, Join(IdInfo, IdModelName), false));
            this.info.AddNode(IdSerialNumber, this.serialNumber = new status.StatusFieldBuilder<string>(printer, Join(IdInfo, IdSerialNumber), false));
            this.info.AddNode(IdSupportedConnections, this.supportedConnections = new status.StatusFieldBuilder<IReadOnlyList<string>>(printer, Join(IdInfo, IdSupportedConnections), false));

            this.root.AddNode(IdStatus, this.status = new status.StatusMapBuilder(printer, IdStatus));
            this.status.AddNode(IdFwVersion, this.firmwareVersion = new status.StatusFieldBuilder<string>(printer, Join(IdStatus, IdFwVersion), false));
            this.status.AddNode(IdConnectable, this.isConnectable = new status.StatusFieldBuilder<bool?>(printer, Join(IdStatus, IdConnectable), true));
            this.status.AddNode(IdBusy, this.isBusy = new status.StatusFieldBuilder<bool?>(printer, Join(IdStatus, IdBusy), true));
            this.status.AddNode(IdCurrentConnections, this.currentConnections = new status.StatusFieldBuilder<IReadOnlyList<string>>(printer, Join(IdStatus, IdCurrentConnections), true));

            this.root.AddNode(IdPower, this.power = new status.StatusMapBuilder(printer, IdPower));
            this.power.AddNode(IdBattery, this.batteryPercentage = new status.StatusFieldBuilder<decimal?>(printer, Join(IdPower, IdBattery), true));
            this.power.AddNode(IdPowerConnected, this.powerConnected = new status.StatusFieldBuilder<bool?>(printer, Join(IdPower, IdPowerConnected), true));
            this.power.AddNode(IdBatteryType, this.batteryType = new status.StatusFieldBuilder<string>(printer, Join(IdPower, IdBatteryType), true));

            this.root.AddNode(IdMaterials, this.materials = new status.StatusArrayBuilder(printer, IdMaterials));
            // This map gets a two-part id, while its fields use three-part ids under it.
            this.materials.AddNode(this.povxMaterial = new status.StatusMapBuilder(printer, Join(IdMaterials, IdPovxMaterial)));
            this.povxMaterial.AddNode(IdOrderNumber, this.materialOrderNumber = new status.StatusFieldBuilder<string>(printer, Join(IdMaterials, IdPovxMaterial, IdOrderNumber), true));
            this.povxMaterial.AddNode(IdIsPrecut, this.isPrecutMaterial = new status.StatusFieldBuilder<bool?>(printer, Join(IdMaterials, IdPovxMaterial, IdIsPrecut), true));
            this.povxMaterial.AddNode(IdMaterialLeft, this.materialLeft = new status.StatusFieldBuilder<int?>(printer, Join(IdMaterials, IdPovxMaterial, IdMaterialLeft), true));

            this.povxMaterial.AddNode(IdPaperType, this.paperType = new status.StatusFieldBuilder<string>(printer, Join(IdMaterials, IdPovxMaterial, IdPaperType), false));
            this.povxMaterial.AddNode(IdPaperWidth, this.paperWidth = new status.StatusFieldBuilder<int?>(printer, Join(IdMaterials, IdPovxMaterial, IdPaperWidth), false));
            this.povxMaterial.AddNode(IdPaperColor, this.paperColor = new status.StatusFieldBuilder<string>(printer, Join(IdMaterials, IdPovxMaterial, IdPaperColor), false));
            this.povxMaterial.AddNode(IdRibbonColor, this.ribbonColor = new status.StatusFieldBuilder<string>(printer, Join(IdMaterials, IdPovxMaterial, IdRibbonColor), false));

            // The fields below also add priority, message code, message text and a resource key as
            // properties; scissor_error additionally sets show_support_contacts.
            this.root.AddNode(IdNotifications, this.notifications = new status.StatusArrayBuilder(printer, IdNotifications, true));
            this.notifications.AddNode(
                (this.trayIsOpen = new status.StatusFieldBuilder<object>(printer, Join(IdNotifications, IdErrorTrayIsOpen), true))
                    .AddProperty("priority", 1m)
                    .AddProperty("message_code", 101m)
                    .AddProperty("message", "Printer tray is open, insert material and close tray to continue printing")
                    .AddProperty("message_res", "povx.status.notifications.tray_is_open"));
            this.notifications.AddNode(
                (this.scissorError = new status.StatusFieldBuilder<object>(printer, Join(IdNotifications, IdScissorError), true))
                    .AddProperty("priority", 3m)
                    .AddProperty("message_code", 102m)
                    .AddProperty("message", "Scissor error")
                    .AddProperty("message_res", "povx.status.notifications.scissor_error")
                    .AddProperty("show_support_contacts", (bool?)true));
            this.notifications.AddNode(
                (this.materialError = new status.StatusFieldBuilder<object>(printer, Join(IdNotifications, IdMaterialError), true))
                    .AddProperty("priority", 2m)
                    .AddProperty("message_code", 103m)
                    .AddProperty("message", "Material is invalid, insert correct material and close tray to continue printing")
                    .AddProperty("message_res", "povx.status.notifications.material_error"));
            // The {0} in the message is filled from message_args, which starts as one empty string
            // and is set to the battery percentage by OnBatteryUpdated.
            this.notifications.AddNode(
                (this.batteryLow = new status.StatusFieldBuilder<object>(printer, Join(IdNotifications, IdErrorBatteryLow), true))
                    .AddProperty("priority", 6m)
                    .AddProperty("message_code", 77m)
                    .AddProperty("message", "Battery is only at {0}%, connect charger")
                    .AddProperty("message_res", "povx.status.notifications.battery_low")
                    .AddProperty("message_args", new string[] { "" }));

            // Assigned before seeding; if this moved below RestoreStatusValues, the queued values
            // would be silently dropped.
            this.updateHandler = updateHandler;

            // Seeds the direct-set fields and hides all notifications before the first snapshot.
            RestoreStatusValues();
            // Initial snapshot, taken before the handler is wired, so Root is available even when
            // updateHandler is null.
            this.Root = root.Build(false) as status.IStatusMap;

            // The known ids are leaf ids only, the same set that OnRawUpdate writes to.
            if (updateHandler != null)
            {
                updateHandler.SetKnownIds(ListSubtreeNodes(IdRoot, true).Keys);
                updateHandler.SetPublishChangesHandler(PublishChanges);
                updateHandler.SetRawUpdateHandler(OnRawUpdate);
            }
        }

        /// <summary>
        /// Most values are queued through the handler rather than written, so without a handler
        /// those fields keep no value.
        /// </summary>
        private void RestoreStatusValues()
        {
            SetNextUpdateValue(vendorName.id, "VairCutForTest");
            SetNextUpdateValue(modelName.id, "THERMOMARKGO LITE");
            SetNextUpdateValue(serialNumber.id, "0123456789");
            // The two connection lists are set directly with a fixed sync time, because
            // OnRawUpdate has no case for list values and could not apply them.
            supportedConnections.SetValue(Array.AsReadOnly(new[] { "BLE", "USB" })).SetLastSyncTime(1557779999000);
            SetNextUpdateValue(firmwareVersion.id, "105");
            SetNextUpdateValue<bool?>(isConnectable.id, true);
            currentConnections.SetValue(Array.AsReadOnly(new[] { "BLE" })).SetLastSyncTime(1557779999000);
            SetNextUpdateValue<decimal?>(batteryPercentage.id, 99);
            SetNextUpdateValue<bool?>(powerConnected.id, false);
            SetNextUpdateValue(batteryType.id, "LiBattery");
            SetNextUpdateValue(materialOrderNumber.id, "0803940");
            SetNextUpdateValue<bool?>(isPrecutMaterial.id, false);
            SetNextUpdateValue<int?>(materialLeft.id, 0);
            SetNextUpdateValue(paperType.id, "Consecutive");
            SetNextUpdateValue(paperColor.id, "Red");
            SetNextUpdateValue(ribbonColor.id, "White");
            // All four notifications start hidden; the bool path in OnRawUpdate or
            // OnBatteryUpdated shows them later.
            trayIsOpen.SetRemoved(true);
            materialError.SetRemoved(true);
            scissorError.SetRemoved(true);
            batteryLow.SetRemoved(true);
        }

        /// <summary>
        /// Joins segments with dots, for example ("materials", "povx_material", "order_number")
        /// gives "materials.povx_material.order_number".
        /// </summary>
        private string Join(params string[] ids)
        {
            return string.Join(".", ids);
        }

        /// <summary>
        /// Called back by the handler; it rebuilds Root from the builders' current state, so every
        /// OnRawUpdate since the last build becomes visible in one step.
        /// </summary>
        private void PublishChanges()
        {
            this.Root = root.Build(true) as status.IStatusMap;
        }

        /// <summary>
        /// Stores the percentage, then shows or hides the low-battery notification using the same
        /// timestamp.
        /// </summary>
        private void OnBatteryUpdated(decimal? battery, long timestamp)
        {
            batteryPercentage.SetValue(battery).SetLastSyncTime(timestamp);
            // Strictly below 40 shows it: 35 sets message_args to ["35"] and un-removes the entry,
            // while 40 or more removes it. A null battery makes the comparison false, so the
            // notification is hidden.
            if (battery < 40)
                batteryLow.AddProperty("message_args", new[] { battery.ToString() })
                    .SetRemoved(false).SetLastSyncTime(timestamp);
            else
                batteryLow.SetRemoved(true).SetLastSyncTime(timestamp);
        }
    }
}
