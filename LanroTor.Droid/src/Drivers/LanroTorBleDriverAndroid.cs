/*
 * Registers a BLE discovery handler with the discovery manager when the result type TDR is a BLE
 * scan result or a BLE services result, and passes the handler the consumer given to the
 * constructor.
 */
using Valrenia.POVX.Discovery;
using Connectivity.Droid.Discovery;
using LanroTor.Droid.Discovery;
using Valrenia.POVX.Drivers;

namespace LanroTor.Droid.Drivers
{
	public class LanroTorBleDriverAndroid<TDR> : IDriver where TDR : IDiscoveryResult
	{
		private readonly IDiscoveryConsumer<TDR> _step;

		public LanroTorBleDriverAndroid()
		{}

		public LanroTorBleDriverAndroid(IDiscoveryConsumer<TDR> step)
		{
			_step = step;
		}
		
		/// <summary>
		/// Any other TDR registers nothing. With the parameterless constructor, the handler
		/// receives a null consumer.
		/// </summary>
		public void InitHandlers(IDiscoveryManagerCallback callback)
		{
			if (typeof(TDR) == typeof(BleResult))
			{
				Android.Util.Log.WriteLine(Android.Util.LogPriority.Verbose, "test", "BleResult");
				callback.AddHandler(new LanroTorBleDiscoveryHandlerAndroid<TDR>(_step));
			}
			else if (typeof(TDR) == typeof(BleServicesResult))
			{
				Android.Util.Log.WriteLine(Android.Util.LogPriority.Verbose, "test", "BleServicesResult");
				callback.AddHandler(new LanroTorBleDiscoveryHandlerAndroid<TDR>(_step));
			}
		}
	}
}
