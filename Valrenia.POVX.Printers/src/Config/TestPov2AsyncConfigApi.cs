/*
 * Keeps the printer's config in fields instead of talking to a device: each call waits the
 * configured delay, then reads or writes one field, and every setter returns true. Values start at
 * the config defaults, so a download before any upload yields the default config.
 */
using System.Threading.Tasks;

namespace Valrenia.POVX.Printers.Config
{
	public class TestPov2AsyncConfigApi : IPov2AsyncConfigApi
	{
		/// <summary>
		/// Milliseconds passed to Task.Delay before every call, to model a slow device.
		/// </summary>
		private readonly int delay;
		private const string Serial = "01234567890";
		private int autoOffTime = Pov2Config.AutoOffRestriction.Default;
		private int feedLength = Pov2Config.FeedLengthRestriction.Default;
		private LanguageEnum language = LanguageEnum.English;
		private int calibration = 2;

		public TestPov2AsyncConfigApi(int delay)
		{
			this.delay = delay;
		}

		public async Task<int> GetAutoPowerOffTimeAsync()
		{
			await Task.Delay(delay);
			return autoOffTime;
		}

		public async Task<int> GetFixedFeedPaperLengthAsync()
		{
			await Task.Delay(delay);
			return feedLength;
		}

		public async Task<LanguageEnum> GetLanguageAsync()
		{
			await Task.Delay(delay);
			return language;
		}

		public async Task<int> GetSensorCalibrationValueAsync()
		{
			await Task.Delay(delay);
			return calibration;
		}

		public async Task<string> GetSerialNumberAsync()
		{
			await Task.Delay(delay);
			return Serial;
		}

		public async Task<bool> SetAutoPowerOffTimeAsync(int time)
		{
			await Task.Delay(delay);
			autoOffTime = time;
			return true;
		}

		public async Task<bool> SetFeedFixedPaperLengthAsync(int length)
		{
			await Task.Delay(delay);
			feedLength = length;
			return true;
		}

		public async Task<bool> SetLanguageAsync(LanguageEnum languageEnum)
		{
			await Task.Delay(delay);
			language = languageEnum;
			return true;
		}

		public async Task<bool> SetSensorCalibrationValueAsync(int calibrationValue)
		{
			await Task.Delay(delay);
			calibration = calibrationValue;
			return true;
		}
	}

}
