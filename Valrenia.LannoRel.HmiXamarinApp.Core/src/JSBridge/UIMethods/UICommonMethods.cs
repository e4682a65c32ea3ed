using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Valrenia.LannoRel.HmiXamarinApp.Core.JSBridge.Attributes;
using Valrenia.LannoRel.HmiXamarinApp.Core.JSBridge.DTO;
using Valrenia.LannoRel.HmiXamarinApp.Core.Services;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.JSBridge.UIMethods
{
    /// <summary>
    /// Messages to the page that do not belong to one screen.
    /// </summary>
    public class UICommonMethods
    {
        public const string VersionsStatusRoute = "/versions-status";

        private readonly IDataSynchronizationService dataSynchronizationService;
        private readonly JSBridgeEngine engine;

        public UICommonMethods(IDataSynchronizationService dataSynchronizationService, JSBridgeEngine engine)
        {
            this.dataSynchronizationService = dataSynchronizationService;
            this.engine = engine;
        }

        /// <summary>
        /// Sends the page the installed data version, the server's version and whether it is newer;
        /// the page asks for it on "ws/app/versions-status".
        /// </summary>
        [JSBridgeMethod("ws/app/versions-status")]
        public async Task SendVersionsStatus()
        {
            var newDataVersionAvailable = await dataSynchronizationService.IsNewVersionAvailable();
            var status = new JObject
            {
                ["installedDataVersion"] = dataSynchronizationService.InstalledDataVersion,
                ["availableDataVersion"] = dataSynchronizationService.AvailableDataVersion,
                ["newDataVersionAvailable"] = newDataVersionAvailable,
            };
            await engine.PushToUI(JSBridgeContainer.Create(VersionsStatusRoute, status));
        }
    }
}
