using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.JSBridge.DTO
{
    /// <summary>
    /// A message between the page and the app: {"route": string, "data": object}.
    /// </summary>
    public class JSBridgeContainer
    {
        public const string BackRoute = "/back";
        public const string BadRequestRoute = "/bad-request";

        [JsonProperty("route")]
        public string Route { get; set; }

        [JsonProperty("data")]
        public JObject Data { get; set; }

        /// <summary>
        /// Tells the page to go back in its own history.
        /// </summary>
        public static JSBridgeContainer BackCommand => Create(BackRoute, new JObject());

        /// <summary>
        /// Tells the page that its last message could not be read.
        /// </summary>
        public static JSBridgeContainer BedRequest => Create(BadRequestRoute, new JObject { ["status"] = 400 });

        public static JSBridgeContainer Create(string route, JObject data)
        {
            return new JSBridgeContainer
            {
                Route = route,
                Data = data,
            };
        }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this, Formatting.None);
        }
    }
}
