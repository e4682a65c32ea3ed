using Newtonsoft.Json;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.Platform
{
    /// <summary>
    /// The platform and device values that the web application receives with its init data.
    /// </summary>
    public class PlatformInfo
    {
        [JsonProperty("platform")]
        public string Platform { get; set; }

        [JsonProperty("locale")]
        public string Locale { get; set; }

        [JsonProperty("isPhone")]
        public bool IsPhone { get; set; }

        [JsonProperty("hasCamera")]
        public bool HasCamera { get; set; }

        [JsonProperty("versionName")]
        public string VersionName { get; set; }
    }
}
