using Valrenia.POVX.Logs;
using System.Threading.Tasks;

namespace Valrenia.POVX.Printers.Config
{
	/// <summary>
	/// Sensor calibration of a POV2 printer.
	/// </summary>
	public static class Calibration
	{
		/// <summary>
		/// Reads the sensor calibration value stored on the device and writes it back, so the
		/// sensor works with it again (the same read-then-write the language change does). A
		/// negative value means none could be read, and nothing is written.
		/// </summary>
		public static async Task<bool> PerformCalibrationFixAsync(string address, IPov2AsyncConfigApi api)
		{
			var calibrationValue = await api.GetSensorCalibrationValueAsync();
			if (calibrationValue < 0)
			{
				PLog.VTM($"[{address}] No calibration value read, fix skipped");
				return false;
			}

			var isSet = await api.SetSensorCalibrationValueAsync(calibrationValue);
			PLog.VTM($"[{address}] Calibration value {calibrationValue} written back: {isSet}");
			return isSet;
		}
	}
}
