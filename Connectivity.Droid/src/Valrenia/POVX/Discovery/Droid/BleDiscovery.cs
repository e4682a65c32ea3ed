/*
 * Adapts the shared BleService to the discovery framework: Start subscribes to its device events
 * and starts a scan under this instance's token, and each device found is wrapped as a BleResult
 * and passed to the base OnDiscovery.
 */
using Connectivity.Droid.Discovery;
using Valrenia.POVX.Discovery;
using Valrenia.POVX.Logs;

namespace Valrenia.POVX.Discovery.Droid
{
    public class BleDiscovery : DiscoveryMethod<BleResult>
    {
        private readonly BleService bleService;
        private readonly BleToken discoveryToken;

        private static readonly string Tag = "POVX";

        public BleDiscovery(IDiscoveryManagerCallback cb) : base(cb)
        {
            this.bleService = BleService.Instance;
            // Each instance keeps one token, so Stop names the same scan that Start began.
            this.discoveryToken = BleService.NewDiscoveryToken();
        }

        public override void Start()
        {
            // Subscribing before the scan starts means devices reported right away are not missed.
            bleService.DeviceDiscovered += OnBleDeviceFound;
            bleService.StartDiscovery(discoveryToken);
        }

        public override void Stop()
        {
            bleService.StopDiscovery(discoveryToken);
            bleService.DeviceDiscovered -= OnBleDeviceFound;
        }

        protected override void OnDiscovery(BleResult discoveryResult)
        {
            base.OnDiscovery(discoveryResult);
        }


        private void OnBleDeviceFound(object sender, DeviceDiscoveredEventArgs e)
        {
            this.OnDiscovery(new BleResult(e.ScanResult));
        }
    }
}
