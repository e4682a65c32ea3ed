/*
 * Builds the device drivers from the discovery methods that the discovery manager created. Two BLE
 * drivers are added when BLE discovery exists, and the Thermomark driver is added when classic
 * discovery exists. The test driver is always added. InitHandlers then hands each driver the
 * manager.
 */
using Android.App;
using Connectivity.Droid.Discovery;
using Valrenia.POVX.Discovery.Droid;
using Valrenia.POVX.TestDriver.Drivers;
using System.Collections.Generic;
using ThermomarkOld.Droid.Driver;

namespace Valrenia.POVX.Drivers.Droid
{
    public class DriverManager
    {
        private readonly List<IDriver> drivers = new List<IDriver>();

        public DriverManager(DroidDiscoveryManager discoveryManager)
        {
            if (discoveryManager.BleDiscoveryMethod != null)
            {
                // BleServicesStep is created alongside BleDiscoveryMethod, so this driver gets a
                // non-null step.
                drivers.Add(new LanroTor.Droid.Drivers.LanroTorBleDriverAndroid<BleResult>(discoveryManager.BleServicesStep)); //Drivers list for POVX device

                drivers.Add(new LanroTor.Droid.Drivers.LanroTorBleDriverAndroid<BleServicesResult>());
            }

            if (discoveryManager.BtDiscoveryMethod != null)
            {
                drivers.Add(new ThermomarkDriverDroid(Application.Context));
            }

            drivers.Add(new TestPovXDriver(Application.SynchronizationContext));

            foreach (var driver in drivers)
            {
                driver.InitHandlers(discoveryManager);
            }
        }
    }
}
