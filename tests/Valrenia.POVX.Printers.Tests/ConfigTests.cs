/*
 * Checks the POV2 remote config from both ends: reading device values into the editor, writing
 * edits back, the calibration write-back on the first read, and range checks with fallbacks to
 * defaults. Sync subscribes to SyncStateChanged before it triggers an action, and it completes
 * once a condition holds, so each assertion runs only after the asynchronous device round trip.
 * RecordingConfigApi forwards to the in-memory device API and logs each call in order, which lets
 * the read-sequence test compare the exact call order.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using Valrenia.POVX.Printers.Config;
using Valrenia.POVX.Printers.Connection;
using Valrenia.POVX.TestDriver.Printers;
using Xunit;

namespace Valrenia.POVX.Printers.Tests
{
    public class ConfigTests
    {
        /// <summary>The device side: the in-memory config API, with the calls recorded.</summary>
        private sealed class RecordingConfigApi : IPov2AsyncConfigApi
        {
            private readonly TestPov2AsyncConfigApi device = new TestPov2AsyncConfigApi(0);
            /// <summary>
            /// A concurrent queue keeps the calls in the order they were made, even if the config
            /// calls in from another thread; tests join it with commas.
            /// </summary>
            public readonly ConcurrentQueue<string> Calls = new ConcurrentQueue<string>();
            /// <summary>
            /// When set, this replaces the calibration value the device would report; null reads
            /// through to the device.
            /// </summary>
            public int? CalibrationRead;

            public async Task<int> GetSensorCalibrationValueAsync() { Calls.Enqueue("GetCalibration"); return CalibrationRead ?? await device.GetSensorCalibrationValueAsync(); }
            public Task<bool> SetSensorCalibrationValueAsync(int value) { Calls.Enqueue("SetCalibration:" + value); return device.SetSensorCalibrationValueAsync(value); }
            /// <summary>
            /// The serial-number read is not recorded, so the expected call strings never contain
            /// it.
            /// </summary>
            public Task<string> GetSerialNumberAsync() => device.GetSerialNumberAsync();
            public Task<int> GetAutoPowerOffTimeAsync() { Calls.Enqueue("GetAutoOff"); return device.GetAutoPowerOffTimeAsync(); }
            public Task<int> GetFixedFeedPaperLengthAsync() { Calls.Enqueue("GetFeed"); return device.GetFixedFeedPaperLengthAsync(); }
            public Task<LanguageEnum> GetLanguageAsync() { Calls.Enqueue("GetLanguage"); return device.GetLanguageAsync(); }
            public Task<bool> SetAutoPowerOffTimeAsync(int time) { Calls.Enqueue("SetAutoOff:" + time); return device.SetAutoPowerOffTimeAsync(time); }
            public Task<bool> SetFeedFixedPaperLengthAsync(int length) { Calls.Enqueue("SetFeed:" + length); return device.SetFeedFixedPaperLengthAsync(length); }
            public Task<bool> SetLanguageAsync(LanguageEnum language) { Calls.Enqueue("SetLanguage:" + language); return device.SetLanguageAsync(language); }
        }

        /// <summary>
        /// Subscribing before start() matters: a state change raised synchronously inside start()
        /// would otherwise be missed, and the wait would end only at the timeout.
        /// </summary>
        private static async Task Sync(IPov2RemoteConfig config, Action start, Func<bool> done)
        {
            // RunContinuationsAsynchronously keeps the awaiting test from resuming inside the
            // event raiser's call stack.
            var synced = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
            EventHandler handler = (s, e) => { if (done()) synced.TrySetResult(); };
            config.SyncStateChanged += handler;
            start();
            // WaitAsync throws a TimeoutException after Wait.Limit (20 s) if done() never becomes
            // true on any change event.
            await synced.Task.WaitAsync(Wait.Limit);
            config.SyncStateChanged -= handler;
        }

        [Fact]
        public async Task EditorReadsWritesAndRereadsTestPrinterConfig()
        {
            var config = new TestPrinter("TestPrinter C1", "C1:00:00:01").RemoteConfig;

            // The first read from the device; the editor has nothing to show until
            // HasUpdatedConfig is true.
            await Sync(config, config.RequestUpdate, () => config.HasUpdatedConfig);
            var editor = config.Editor;
            // These are the same values the third test gets from defaults (300, 124, English).
            Assert.Equal((300, 124, "English"), (editor.PowerOffTime.Value, editor.FeedLength.Value, editor.Language.Value));
            Assert.False(editor.HasChanges);

            editor.PowerOffTime.Value = 600;
            editor.FeedLength.Value = 200;
            editor.Language.Value = "German";
            Assert.True(editor.HasChanges);
            // Waits for every pending change to be written to the device before the next read.
            await Sync(config, editor.ApplyChanges, () => !config.HasPendingChanges);

            // Read back from the device: it now holds the edited values.
            await Sync(config, config.RequestUpdate, () => !config.UpdateRequested);
            // The re-read matches the edits, so the editor no longer differs from the config.
            Assert.False(editor.HasChanges);
            // ResetChanges reloads the editor from the config that was just read, so these values
            // come from the device.
            editor.ResetChanges();
            Assert.Equal((600, 200, "German"), (editor.PowerOffTime.Value, editor.FeedLength.Value, editor.Language.Value));
        }

        [Theory]
        [InlineData(null, "GetCalibration,SetCalibration:2,GetAutoOff,GetFeed,GetLanguage")]
        [InlineData(-1, "GetCalibration,GetAutoOff,GetFeed,GetLanguage")]
        public async Task ReadFromDeviceFirstWritesBackTheCalibrationValue(int? calibrationRead, string calls)
        {
            // The null row reads through to the device, and a write of 2 follows before the other
            // three reads; the -1 row gets no write at all.
            var api = new RecordingConfigApi { CalibrationRead = calibrationRead };
            var config = new Pov2RemoteConfig("C2:00", new AlwaysConnectedConnectionManager("C2:00"), api);

            await Sync(config, config.RequestUpdate, () => config.HasUpdatedConfig);

            // Calibration is always read first, then auto-off, feed length and language, in that
            // order.
            Assert.Equal(calls, string.Join(",", api.Calls));
        }

        [Fact]
        public void EditorRejectsValuesOutOfRangeAndDeviceValuesFallBackToDefaults()
        {
            var config = new Pov2RemoteConfig("C3:00", new AlwaysConnectedConnectionManager("C3:00"), new TestPov2AsyncConfigApi(0));
            // Fills the config from defaults without any device read.
            config.ResetToDefaults();
            // Both rejected setters leave the old value in place, as the 300 check below shows.
            Assert.Throws<ArgumentException>(() => config.Editor.PowerOffTime.Value = 10000);
            Assert.Throws<ArgumentException>(() => config.Editor.FeedLength.Value = 55);
            Assert.Equal(300, config.Editor.PowerOffTime.Value);

            // Each value falls back on its own: 600 is kept, 20 becomes 124 and the unknown
            // "Klingon" becomes English.
            var read = Pov2Config.FromValuesOrDefault(600, 20, "Klingon");
            Assert.Equal((600, 124, "English"), (read.AutoOffTime, read.FeedLength, read.Language));
        }
    }
}
