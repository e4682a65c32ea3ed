/*
 * Exercises the JS bridge through the MvvmCross container. The static constructor points HOME at a
 * fresh temporary folder, registers the recording page as IJSExecute, registers the engine, and
 * attaches a handler with one test route. Page messages are deserialized into JSBridgeContainer
 * and pushed to the engine. The tests then check which messages reached the handler and which made
 * the engine run a script naming /bad-request. The page, engine and handler are static and shared,
 * so the theory clears both recorders first, and the project test reads only the last script.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using MvvmCross;
using Newtonsoft.Json.Linq;
using Valrenia.LannoRel.HmiXamarinApp.Core.JSBridge;
using Valrenia.LannoRel.HmiXamarinApp.Core.JSBridge.Attributes;
using Valrenia.LannoRel.HmiXamarinApp.Core.JSBridge.DTO;
using Valrenia.LannoRel.HmiXamarinApp.Core.Services;
using Xunit;

namespace HmiXamarinApp.Core.Tests
{
    /// <summary>
    /// The bridge's rules on the container the app registers them in; the page is a recorder of the
    /// scripts run in it, the app's folder a temporary one.
    /// </summary>
    public class BridgeTests
    {
        private static readonly Page page = new Page();
        private static readonly JSBridgeEngine engine = new JSBridgeEngine();
        private static readonly Handler handler = new Handler();

        static BridgeTests()
        {
            // The GUID in the folder name keeps each test run's files apart from earlier runs.
            Environment.SetEnvironmentVariable("HOME", Path.Combine(Path.GetTempPath(), "hmi-core-test-" + Guid.NewGuid().ToString("N")));
            Mvx.IoCProvider.RegisterSingleton<IJSExecute>(page);
            Mvx.IoCProvider.RegisterSingleton(engine);
            engine.RegisterRouteHandler(handler);
        }

        /// <summary>
        /// In the first case, copies 2 binds to the int Copies and gives A1x2. In the second,
        /// "many" cannot become that int, so nothing is handled and a bad request is expected. A
        /// message with no route is a bad request too. An unknown route is expected to be neither
        /// handled nor answered as bad.
        /// </summary>
        [Theory]
        [InlineData("{\"route\":\"ws/test/label\",\"data\":{\"text\":\"A1\",\"copies\":2}}", "A1x2", false)]
        [InlineData("{\"route\":\"ws/test/label\",\"data\":{\"text\":\"A1\",\"copies\":\"many\"}}", null, true)]
        [InlineData("{\"data\":{}}", null, true)]
        [InlineData("{\"route\":\"ws/test/unknown\",\"data\":{}}", null, false)]
        public async Task PageMessages_ReachTheirRoute_OrAreAnsweredWithBadRequest(string json, string handled, bool badRequest)
        {
            handler.Labels.Clear();
            page.Scripts.Clear();

            await engine.PushToNative(Newtonsoft.Json.JsonConvert.DeserializeObject<JSBridgeContainer>(json));

            // An unhandled case expects an empty list of labels.
            Assert.Equal(handled == null ? new string[0] : new[] { handled }, handler.Labels);
            Assert.Equal(badRequest, page.Scripts.Exists(s => s.Contains("\"/bad-request\"")));
        }

        [Fact]
        public async Task ReceivedProject_IsStoredUnderAFreeName_AndOpenedInThePage()
        {
            var name = "shelf-" + Guid.NewGuid().ToString("N") + ".mproj";
            RecivedDataContext.Current.SetData(new byte[] { 1 }, name);
            await RecivedDataContext.Current.OpenRecivedProject();
            RecivedDataContext.Current.SetData(new byte[] { 2 }, name);

            await RecivedDataContext.Current.OpenRecivedProject();

            // The call script looks like window.pushToUI({...}); and cutting the prefix and
            // trimming trailing ';' and ')' leaves just the JSON object.
            var opened = JObject.Parse(page.Scripts[^1].Substring("window.pushToUI(".Length).TrimEnd(';', ')'));
            Assert.Equal("/open-project", (string)opened["route"]);
            // The first project already holds the name, so the second must be stored under another
            // name, and its file must hold the second payload.
            Assert.NotEqual(name, (string)opened["data"]["name"]);
            Assert.Equal(new byte[] { 2 }, File.ReadAllBytes((string)opened["data"]["path"]));
            Assert.False(RecivedDataContext.Current.IsPresent);
        }

        private sealed class Page : IJSExecute
        {
            public List<string> Scripts { get; } = new List<string>();

            public void RunJs(string js)
            {
                // Adding under a lock on the list keeps every script when several threads run
                // scripts at once.
                lock (Scripts)
                {
                    Scripts.Add(js);
                }
            }

            public void SetWebView(object webView)
            {
            }
        }

        private sealed class Handler
        {
            public List<string> Labels { get; } = new List<string>();

            [JSBridgeMethod("ws/test/label")]
            public void Label(LabelData data)
            {
                // For text A1 and copies 2 this records A1x2, so the test can check both bound
                // fields at once.
                Labels.Add(data.Text + "x" + data.Copies);
            }
        }

        public sealed class LabelData
        {
            public string Text { get; set; }

            public int Copies { get; set; }
        }
    }
}
