/*
 * Watches BLE advertisements from one printer address and turns them into status updates.
 * StartScan and StopScan subscribe to and release the shared BleService scanner under a token tied
 * to that address. Each matching advertisement is parsed, and its first custom data record sets
 * the status. Registered notify nodes are updated from that record, error notifications are
 * cleared as their conditions end, and the result is raised through ScanResultReceiveEvent.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text;
using Android.Bluetooth.LE;
using Connectivity.Droid.Discovery;
using LanroTor.Core.Printers;
using LanroTor.Core.Printers.BleAd;
using Valrenia.POVX.Logs;
using Valrenia.POVX.Printers.Connection;
using Valrenia.POVX.Printers.Status;

namespace LanroTor.Droid.Printers
{
    public class LanrotorAndroidBleScanner : AdScanner
    {
        private static readonly string Tag = "POVX";

        readonly string address;
        readonly ScanToken token;

        long lastLoggedTimestamp;
        int countSinceLastLog;

        public override event EventHandler<AdCustomData> ScanResultReceiveEvent;

        /// <summary>
        /// Holds the nodes whose status comes from advertisements, keyed by id. The dictionary is
        /// concurrent because scan callbacks read it while status setup fills it.
        /// </summary>
        public ConcurrentDictionary<string, StatusNodeBuilder> NotifyNodes { get; private set; }

        public LanrotorAndroidBleStatus Status { get; }

        public LanrotorAndroidBleScanner(LanrotorAndroidBleStatus status, string address, IConnectionManager connManager)
        {
            Status = status;
            this.address = address;
            token = BleService.NewScanToken(address);
            NotifyNodes = new ConcurrentDictionary<string, StatusNodeBuilder>();
        }

        public override void StartScan()
        {
            Scanning = true;
            // Unsubscribing first keeps repeated StartScan calls from attaching the handler twice.
            BleService.Instance.DeviceDiscovered -= OnDeviceDiscovered;
            BleService.Instance.DeviceDiscovered += OnDeviceDiscovered;
            BleService.Instance.StartScan(token);
            PLog.VT("Start Status BLE Scan for " + address);
        }

        public override void StopScan()
        {
            Scanning = false;
            BleService.Instance.StopScan(token);
            BleService.Instance.DeviceDiscovered -= OnDeviceDiscovered;
            PLog.VT("Stop Status BLE Scan for " + address);
        }

        void OnDeviceDiscovered(object sender, DeviceDiscoveredEventArgs e)
        {
            ScanResult scanResult = e.ScanResult;
            // Ads from other devices and results without a scan record are dropped.
            if (scanResult.ScanRecord == null || scanResult.Device.Address != address)
                return;

            LogScanResult(scanResult);

            List<AdRecord> results = AdRecord.ParseScanRecord(scanResult.ScanRecord.GetBytes());
            AdCustomData resultRecords = new AdCustomData();
            // From API 26, connectability comes from the scan result. On older versions it is
            // taken from the power status inside the ad, if present.
            if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.O)
            {
                resultRecords.SetIsConnectable(scanResult.IsConnectable);
            }
            for (int i = 0; i < results.Count; i++)
            {
                if (results[i].IsCustomDataRecord())
                {
                    byte[] data = results[i].GetCustomData();
                    resultRecords.SetStatus(data);
                    if (Android.OS.Build.VERSION.SdkInt < Android.OS.BuildVersionCodes.O && resultRecords.PowerStatus != null)
                        resultRecords.SetIsConnectable(resultRecords.PowerStatus.IsConnectable);
                    foreach (StatusNodeBuilder node in NotifyNodes.Values)
                        Status.UpdateLeafNodeByAd(node, resultRecords);

                    CheckErrorNotification(resultRecords);

                    Status.PublishChanges();
                    
                    // Only the first custom data record is used.
                    break;
                }
            }

            // The event is raised even when no custom record was found, and then it carries only
            // whatever connectability was set.
            OnScanResultReceived(resultRecords);
        }

        void LogScanResult(ScanResult result)
        {
            // Every matching ad is counted, but logging happens at most once per 10 seconds. The
            // first call logs at once because lastLoggedTimestamp starts at 0.
            countSinceLastLog++;

            long now = new TimestampGenerator().GetUtcTimestampMs();
            if (now < lastLoggedTimestamp + 10 * 1000)
                return;

            PLog.VT($"BLE ads received ({countSinceLastLog} times per last 10s): '{result.Device.Name}' {result.ToString()}");
            lastLoggedTimestamp = now;
            countSinceLastLog = 0;
        }

        private void CheckErrorNotification(AdCustomData adCustomData)
        {
            var errorStatus = adCustomData.ErrorStatus;
            // A notification is marked removed when its condition is false; for example, a closed
            // cabin removes the tray-open one. An invalid error status leaves all three untouched.
            if (errorStatus != null && errorStatus.StatusValid)
            {
                Status.MarkNotificationIsRemoved("notificationstray_is_open", !errorStatus.CabinOpen);
                Status.MarkNotificationIsRemoved("notificationsmaterial_invalid", !errorStatus.InvalidMaterial);
                Status.MarkNotificationIsRemoved("notificationsscissor_error", !errorStatus.ScissorsError);
            }
        }

        public void OnScanResultReceived(AdCustomData resultRecords)
        {
            ScanResultReceiveEvent?.Invoke(this, resultRecords);
        }
    }
}
