/*
 * Turns BLE scan results into service results by way of a GATT connection. GattCallback holds one
 * scan result and the step it reports to. When the connection comes up, it asks for service
 * discovery. When discovery succeeds, it hands the step a BleServicesResult that pairs the scan
 * result with the live BluetoothGatt. A disconnect brings a reconnect until a shared retry budget
 * runs out, and then the connection is closed.
 */
using System;
using System.Text;
using Android.Bluetooth;
using Android.Content;
using Android.Runtime;
using Connectivity.Droid.Discovery;
using Valrenia.POVX.Logs;

namespace Valrenia.POVX.Discovery.Droid
{
    public class BleServicesStep : DiscoveryProducer<BleServicesResult>,
        IDiscoveryStep<BleResult, BleServicesResult>
    {
        const string Tag = "POVX";
        private readonly Context context;

        public BleServicesStep(IDiscoveryManagerCallback cb, Context ctx) : base(cb)
        {
            this.context = ctx;
        }

        public void Consume(BleResult baseResult)
        {
            var d = baseResult.scanResult;
        }

        private class GattCallback : BluetoothGattCallback
        {

            private readonly BleServicesStep bleServicesStep;
            private readonly BleResult baseResult;
            /// <summary>
            /// Shared retry budget: disconnects and failed service discoveries both decrement it
            /// before the test, so starting at 5 allows at most four reconnects.
            /// </summary>
            private int retryCount = 5;

            public GattCallback(BleResult baseResult, BleServicesStep bleServicesStep)
            {
                this.bleServicesStep = bleServicesStep;
                this.baseResult = baseResult;
            }

            public override void OnServicesDiscovered(BluetoothGatt gatt, [GeneratedEnum] GattStatus status)
            {
                base.OnServicesDiscovered(gatt, status);

                // Every service is logged whatever the status, before success is checked.
                foreach (var s in gatt.Services)
                {
                    PLog.VT($"GATT Services discovered for device [{gatt.Device.Address}] ({status}): [{ServiceAsString(s, 0)}]");
                }

                if (status == GattStatus.Success)
                {
                    // The GATT object goes on inside the result, and the connection is not closed
                    // here.
                    bleServicesStep.OnDiscovery(new BleServicesResult(baseResult, gatt));
                }
                else if (--retryCount > 0)
                {
                }
            }

            public String ServiceAsString(BluetoothGattService s, int level)
            {
                var builder = new StringBuilder();
                // The indent is two spaces per nesting level, so level 1 puts two spaces before
                // the UUID line.
                var prespace = new string(' ', level * 2);
                builder.Append(prespace).Append($"UUID:[{s.Uuid}] Type:{s.Type}");

                builder.Append(prespace).Append("\nIncludedServices: [count=").Append(s.IncludedServices.Count).Append("]:");
                foreach (BluetoothGattService @is in s.IncludedServices)
                {
                    // Included services are rendered recursively, one level deeper.
                    builder.Append("\n").Append(ServiceAsString(@is, level + 1));
                }

                builder.Append("\nCharacteristics: [count=").Append(s.Characteristics.Count).Append("]:");
                foreach (BluetoothGattCharacteristic bgc in s.Characteristics)
                {
                    builder.Append(
                        $"\nUUID:[{bgc.Uuid}] Descriptors: [count={bgc.Descriptors.Count}] Properties: [{bgc.Properties}] Permissions: [{bgc.Permissions}]");
                }

                return builder.ToString();
            }

            public override void OnConnectionStateChange(BluetoothGatt gatt, [GeneratedEnum] GattStatus status, [GeneratedEnum] ProfileState newState)
            {
                base.OnConnectionStateChange(gatt, status, newState);
                PLog.VT($"GATT Device connection for device [{gatt.Device.Address}] ({status}): [{newState}]");

                switch (newState)
                {
                    case ProfileState.Connected:
                        // Services can only be discovered on a connected GATT, so discovery starts
                        // here and its outcome arrives in OnServicesDiscovered.
                        gatt.DiscoverServices();
                        break;
                    case ProfileState.Connecting:
                        break;
                    case ProfileState.Disconnected:
                        // For example, the first disconnect takes the budget from 5 to 4 and
                        // reconnects, while the one that brings it to 0 closes the GATT instead.
                        if (--retryCount > 0) gatt.Connect();
                        else gatt.Close();
                        break;
                    case ProfileState.Disconnecting:
                        break;
                }
            }
        }
    }
}
