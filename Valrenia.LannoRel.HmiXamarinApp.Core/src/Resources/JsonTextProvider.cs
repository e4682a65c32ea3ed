using System.Collections.Generic;
using System.IO;
using MvvmCross.Localization;
using Newtonsoft.Json;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.Resources
{
    /// <summary>
    /// The app's texts, from the English text file that ships in the assembly: an object per type
    /// key, holding the texts by name. The app has one set of texts, so the namespace key is not
    /// used.
    /// </summary>
    public class JsonTextProvider : IMvxTextProvider
    {
        private const string TextsResource = "Resources/EnglishTexts.json";

        private readonly Dictionary<string, Dictionary<string, string>> texts;

        public JsonTextProvider()
        {
            using (var stream = typeof(JsonTextProvider).Assembly.GetManifestResourceStream(TextsResource))
            using (var reader = new StreamReader(stream))
            {
                texts = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>(reader.ReadToEnd())
                    ?? new Dictionary<string, Dictionary<string, string>>();
            }
        }

        /// <summary>
        /// The text, or null when the file has none under that type key and name.
        /// </summary>
        public string GetText(string namespaceKey, string typeKey, string name)
        {
            if (typeKey != null && name != null
                && texts.TryGetValue(typeKey, out var typeTexts)
                && typeTexts.TryGetValue(name, out var text))
            {
                return text;
            }

            return null;
        }
    }
}
