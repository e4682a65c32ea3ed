/*
 * Simulates a printer's status tree. The constructor assembles builders for info, status, power,
 * materials and notifications branches, fills them with fixed values, builds Root once and, when
 * an update handler is given, registers callbacks with it. Those callbacks change builder values
 * only; Root shows them after the handler calls PublishChanges, which rebuilds the tree.
 * RequestUpdate, CancelUpdate and SetNotify collect the nodes under an id and forward each
 * eligible node id to the handler, reporting whether any call succeeded.
 */
using Valrenia.POVX.Printers;
using Valrenia.POVX.Printers.Status;
using System;
using System.Collections.Generic;

namespace Valrenia.POVX.TestDriver.Printers.Status
{

    /// <summary>
    /// TestDriver
    /// 
    /// Implement IStatus by simulating proper statuses for LanroTor
    /// </summary>
    internal class TestStatus : IStatus
    {
        #region Ids

        /// <summary>
        /// Root node id
        /// </summary>
        private const string IdRoot = "root";
        /// <summary>
        /// Info node id
        /// </summary>
        private const string IdInfo = "info";
        // /info/vendor_name
        private const string IdVendorName = "vendor_name";
        // /info/model_name
        private const string IdModelName = "model_name";
        // /info/serial_number
        private const string IdSerialNumber = "serial_number";
        // /info/supported_connections
        private const string IdSupportedConnections = "supported_connections";
        /// <summary>
        /// Status node id
        /// </summary>
        private const string IdStatus = "status";
        // /status/firmware_version
        private const string IdFwVersion = "firmware_version";
        // /status/is_connectable
        private const string IdConnectable = "is_connectable";
        // /status/current_connections
        private const string IdCurrentConnections = "current_connections";
        /// <summary>
        /// Power node id
        /// </summary>
        private const string IdPower = "power";
        // /power/battery_percentage
        private const string IdBattery = "battery_percentage";
        // /power/power_connected
        private const string IdPowerConnected = "power_connected";
        /// <summary>
        /// Materials node id
        /// </summary>
        private const string IdMaterials = "materials";
        // /materials[0], /materials[1], ...
        private const string IdPovxMaterial = "povx_material";
        // /povx_material/order_number
        private const string IdOrderNumber = "order_number";
        // /povx_material/is_precut
        private const string IdIsPrecut = "is_precut";
        // /povx_material/material_left
        private const string IdMaterialLeft = "material_left";
        /// <summary>
        /// Notifications node id
        /// </summary>
        private const string IdNotifications = "notifications";
        // /notifications/tray_is_open
        private const string IdErrorTrayIsOpen = "tray_is_open";
        // /notifications/scissor_error
        private const string IdScissorError = "scissor_error";
        // /notifications/material_error
        private const string IdMaterialError = "material_error";
        // /notifications/battery_low
        private const string IdErrorBatteryLow = "battery_low";

        #endregion Ids

        /// <summary>
        /// Status nodes, used as shortcut to reach them afterwards
        /// </summary>
        private readonly StatusMapBuilder root, info, status, power;
        /// <summary>
        /// Field builders stay in fields because RestoreStatusValues and the update callbacks write
        /// through them after the tree is assembled.
        /// </summary>
        private readonly StatusFieldBuilder<string> vendorName, modelName, serialNumber,
            firmwareVersion;
        private readonly StatusFieldBuilder<IReadOnlyList<string>> supportedConnections, currentConnections;
        private readonly StatusFieldBuilder<bool?> isConnectable, powerConnected;
        private readonly StatusFieldBuilder<int?> batteryPercentage;
        // materials list node shortcut
        private readonly StatusArrayBuilder materials;
        // current material node shortcut
        private readonly StatusMapBuilder povxMaterial;
        // current material fields
        private readonly StatusFieldBuilder<string> materialOrderNumber;
        private readonly StatusFieldBuilder<bool?> isPrecutMaterial;
        private readonly StatusFieldBuilder<int?> materialLeft;
        // notifications node shortcut
        private readonly StatusArrayBuilder notifications;
        // notifications field builders
        private readonly StatusFieldBuilder<bool?> trayIsOpen, scissorError, materialError, batteryLow;

        /// <summary>
        /// May be null; then no callbacks are registered and the three IStatus request methods
        /// return false.
        /// </summary>
        private readonly IStatusUpdateHandler updateHandler;

        // C-tor
        public TestStatus(IPrinter printer, IStatusUpdateHandler updateHandler)
        {
            // build root and branches
            root = new StatusMapBuilder(printer, IdRoot);
            // Each builder is created inline, stored in its field and attached to its parent in
            // one expression, so the field and the tree node are the same reference.
            root.AddNode(IdInfo, info = new StatusMapBuilder(printer, IdInfo, false));
            // Field ids are full dotted paths such as "info.vendor_name", while map nodes use the
            // bare name.
            info.AddNode(IdVendorName, vendorName = new StatusFieldBuilder<string>(printer, Join(IdInfo, IdVendorName), false));
            info.AddNode(IdModelName, modelName = new StatusFieldBuilder<string>(printer, Join(IdInfo, IdModelName), false));
            info.AddNode(IdSerialNumber, serialNumber = new StatusFieldBuilder<string>(printer, Join(IdInfo, IdSerialNumber), false));
            info.AddNode(IdSupportedConnections, 
                supportedConnections = new StatusFieldBuilder<IReadOnlyList<string>>(printer, Join(IdInfo, IdSupportedConnections), false));
            root.AddNode(IdStatus, status = new StatusMapBuilder(printer, IdStatus));
            status.AddNode(IdFwVersion, firmwareVersion = new StatusFieldBuilder<string>(printer, Join(IdStatus, IdFwVersion), false));
            status.AddNode(IdConnectable, isConnectable = new StatusFieldBuilder<bool?>(printer, Join(IdStatus, IdConnectable), true));
            status.AddNode(IdCurrentConnections, currentConnections = new StatusFieldBuilder<IReadOnlyList<string>>(printer,
                Join(IdStatus, IdCurrentConnections), true));
            root.AddNode(IdPower, power = new StatusMapBuilder(printer, IdPower));
            power.AddNode(IdBattery, batteryPercentage = new StatusFieldBuilder<int?>(printer, Join(IdPower, IdBattery), true));
            power.AddNode(IdPowerConnected, powerConnected = new StatusFieldBuilder<bool?>(printer, Join(IdPower, IdPowerConnected), false));
            // build materials
            root.AddNode(IdMaterials, materials = new StatusArrayBuilder(printer, IdMaterials, true));
            // The materials array holds a single material map, so its field ids nest three deep,
            // e.g. "materials.povx_material.order_number".
            materials.AddNode(povxMaterial = new StatusMapBuilder(printer, Join(IdMaterials, IdPovxMaterial), true));
            povxMaterial.AddNode(IdOrderNumber, materialOrderNumber = new StatusFieldBuilder<string>(printer,
                Join(IdMaterials, IdPovxMaterial, IdOrderNumber), true));
            povxMaterial.AddNode(IdIsPrecut, isPrecutMaterial = new StatusFieldBuilder<bool?>(printer,
                Join(IdMaterials, IdPovxMaterial, IdIsPrecut), true));
            povxMaterial.AddNode(IdMaterialLeft, materialLeft = new StatusFieldBuilder<int?>(printer,
                Join(IdMaterials, IdPovxMaterial, IdMaterialLeft), true));
            // build notifications status
            root.AddNode(IdNotifications, notifications = new StatusArrayBuilder(printer, IdNotifications, true));
            // Each notification is a boolean field carrying display properties; AddProperty
            // returns the builder, so the whole chain lands on the same node before it is
            // attached.
            notifications.AddNode((trayIsOpen = new StatusFieldBuilder<bool?>(printer, Join(IdNotifications, IdErrorTrayIsOpen), true))
                .AddProperty("priority", 1).AddProperty("message_code", 101)
                .AddProperty("message", "Printer tray is open, insert material and close tray to continue printing")
                .AddProperty("message_res", "povx.status.notifications.tray_is_open"));
            notifications.AddNode((scissorError = new StatusFieldBuilder<bool?>(printer, Join(IdNotifications, IdScissorError), true))
                .AddProperty("priority", 3).AddProperty("message_code", 102)
                .AddProperty("message", "Scissor error")
                .AddProperty("message_res", "povx.status.notifications.scissor_error")
                .AddProperty("show_support_contacts", true));
            notifications.AddNode((materialError = new StatusFieldBuilder<bool?>(printer, Join(IdNotifications, IdMaterialError), true))
                .AddProperty("priority", 2).AddProperty("message_code", 103)
                .AddProperty("message", "Invalid material or no material available")
                .AddProperty("message_res", "povx.status.notifications.material_error"));
            // message_args starts as one empty string and OnBatteryUpdated replaces it with the
            // current reading.
            notifications.AddNode((batteryLow = new StatusFieldBuilder<bool?>(printer, Join(IdNotifications, IdErrorBatteryLow), true))
                .AddProperty("priority", 6).AddProperty("message_code", 77)
                .AddProperty("message", "Battery is only at {0}%, connect charger")
                .AddProperty("message_res", "povx.status.notifications.battery_low")
                .AddProperty("message_args", new[] { "" }));
            // init values
            RestoreStatusValues();
            // build root!
            Root = root.Build() as IStatusMap;
            // store handler and register for updates
            this.updateHandler = updateHandler;
            // Callbacks are registered only after Root has its first build; the power_connected
            // registration passes an extra false argument that the other two calls omit.
            if (updateHandler != null)
            {
                updateHandler.SetPublishChangesHandler(PublishChanges);
                // Each callback receives a typed value with a timestamp and stores the timestamp
                // as the node's last sync time.
                updateHandler.SetValueUpdatedHandler<int>(batteryPercentage.id, OnBatteryUpdated);
                updateHandler.SetValueUpdatedHandler<bool>(powerConnected.id, OnPowerConnectedUpdated, false);
                updateHandler.SetValueUpdatedHandler<bool>(trayIsOpen.id, OnTrayOpenUpdated);
            }
        }
        /// <summary>
        /// Set values for statuses
        /// </summary>
        private void RestoreStatusValues()
        {
            // Sets the fixed starting values; every notification starts removed, so a fresh status
            // shows no warnings until a callback turns one on.
            vendorName.SetValue("LanroTorTest").SetLastSyncTime(1557779999000);
            modelName.SetValue("POV2Test").SetLastSyncTime(1557779999000);
            serialNumber.SetValue("0123456789").SetLastSyncTime(1557779999000);
            firmwareVersion.SetValue("v1.23").SetLastSyncTime(1557779999000);
            isConnectable.SetValue(true).SetLastSyncTime(1557779999000);
            currentConnections.SetValue(Array.AsReadOnly(new[] { "BLE" })).SetLastSyncTime(1557779999000);
            supportedConnections.SetValue(Array.AsReadOnly(new[] { "BLE", "USB" })).SetLastSyncTime(1557779999000);
            // Starting at 99 keeps the battery above the 40 threshold used by OnBatteryUpdated,
            // matching battery_low being removed.
            batteryPercentage.SetValue(99).SetLastSyncTime(1557779999333);
            powerConnected.SetValue(false).SetLastSyncTime(1557779999333);
            materialOrderNumber.SetValue("ABC1").SetLastSyncTime(1557779999333);
            isPrecutMaterial.SetValue(false).SetLastSyncTime(1557779999333);
            materialLeft.SetValue(1234).SetLastSyncTime(1557779999333);
            trayIsOpen.SetRemoved(true);
            materialError.SetRemoved(true);
            scissorError.SetRemoved(true);
            batteryLow.SetRemoved(true);
        }
        /// <summary>
        /// Build string from multiple ids
        /// </summary>
        /// <param name="ids">Ids to be joined. If more than one is passed, '.' is used to separate fields</param>
        /// <returns></returns>
        private string Join(params string[] ids) => string.Join(".", ids);

        /// <summary>
        /// Rebuilds the whole tree with Build(true) and replaces Root, so changes made by callbacks
        /// since the last publish appear together.
        /// </summary>
        private void PublishChanges()
        {
            Root = root.Build(true) as IStatusMap;
        }

        /// <summary>
        /// Below 40 the battery_low notification is shown with the reading as its argument, e.g. 35
        /// gives message_args ["35"]; at 40 or above it is removed. Both branches stamp the
        /// notification with the battery value's timestamp.
        /// </summary>
        private void OnBatteryUpdated(int battery, long timestamp)
        {
            batteryPercentage.SetValue(battery).SetLastSyncTime(timestamp);
            // show warning if low
            if (battery < 40)
            {
                batteryLow.AddProperty("message_args", new[] { battery.ToString() })
                    .SetRemoved(false).SetLastSyncTime(timestamp);
            }
            else
                batteryLow.SetRemoved(true).SetLastSyncTime(timestamp);
        }
        /// <summary>
        /// Only stores the value; no notification depends on the power state.
        /// </summary>
        private void OnPowerConnectedUpdated(bool connected, long timestamp)
        {
            powerConnected.SetValue(connected).SetLastSyncTime(timestamp);
        }
        /// <summary>
        /// The notification is present while the tray is open: trayOpen true calls
        /// SetRemoved(false), and false removes it again.
        /// </summary>
        private void OnTrayOpenUpdated(bool trayOpen, long timestamp)
        {
            trayIsOpen.SetRemoved(!trayOpen).SetLastSyncTime(timestamp);
        }

        #region Implementation of IStatus

        /// <summary>
        /// Assigned in the constructor and replaced on every PublishChanges; the private setter
        /// keeps outside code from swapping it.
        /// </summary>
        public IStatusMap Root { get; private set; }

        /// <summary>
        /// Lists the node with this id and its subtree, then asks the handler to update each node
        /// whose isNotifiable is false or null; an empty list returns false.
        /// </summary>
        public bool RequestUpdate(string id)
        {
            if (updateHandler == null)
                return false;

            // Set to updating, for this node and its subtree
            var nodes = new Dictionary<string, StatusNodeBuilder>();
            root.ListSubtreeNodes(nodes, id);
            var res = false;
            // The non-short-circuit |= forwards every eligible node even after one call returns
            // true, and the result is true if any call did.
            foreach (var node in nodes)
                if (node.Value.isNotifiable != true)
                    res |= updateHandler.OnRequestedUpdate(node.Key);

            return res;
        }
        /// <summary>
        /// Same filter as RequestUpdate, but the nodes are listed with both extra flags false and
        /// each is forwarded to OnCancelUpdate.
        /// </summary>
        public bool CancelUpdate(string id)
        {
            if (updateHandler == null)
                return false;

            // Cancel updates for matching ids
            var nodes = new Dictionary<string, StatusNodeBuilder>();
            root.ListSubtreeNodes(nodes, id, false, false);
            var res = false;
            foreach (var node in nodes)
                if (node.Value.isNotifiable != true)
                    res |= updateHandler.OnCancelUpdate(node.Key);

            return res;
        }
        /// <summary>
        /// Opposite filter to the other two: only nodes whose isNotifiable is true or null are
        /// forwarded, with the notify flag passed unchanged.
        /// </summary>
        public bool SetNotify(string id, bool notify)
        {
            if (updateHandler == null)
                return false;

            // Set notify (only on fields) for matching ids
            var nodes = new Dictionary<string, StatusNodeBuilder>();
            root.ListSubtreeNodes(nodes, id, false, false);
            var res = false;
            foreach (var node in nodes)
                if (node.Value.isNotifiable != false)
                    res |= updateHandler.OnSetNotify(node.Key, notify);

            return res;
        }
        #endregion
    }
}
