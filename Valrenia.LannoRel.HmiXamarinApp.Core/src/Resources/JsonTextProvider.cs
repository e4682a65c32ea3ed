using System.Collections.Generic;
using System.IO;
using MvvmCross.Localization;
using Newtonsoft.Json;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.Resources
{
    /// <summary>
    /// The app's texts, from the English text files that ship in the assembly (Resources/*.json):
    /// an object per type key, holding the texts by name. The app has one set of texts, so the
    /// namespace key is not used.
    /// </summary>
    public class JsonTextProvider : IMvxTextProvider
    {
        private const string TextsFolder = "Resources/";

        private readonly Dictionary<string, Dictionary<string, string>> texts = new Dictionary<string, Dictionary<string, string>>();

        public JsonTextProvider()
        {
            var assembly = typeof(JsonTextProvider).Assembly;
            foreach (var name in assembly.GetManifestResourceNames())
            {
                if (!name.StartsWith(TextsFolder) || !name.EndsWith(".json"))
                {
                    continue;
                }

                using (var reader = new StreamReader(assembly.GetManifestResourceStream(name)))
                {
                    var fileTexts = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>(reader.ReadToEnd());
                    foreach (var typeTexts in fileTexts ?? new Dictionary<string, Dictionary<string, string>>())
                    {
                        if (!texts.TryGetValue(typeTexts.Key, out var known))
                        {
                            texts[typeTexts.Key] = known = new Dictionary<string, string>();
                        }
                        foreach (var text in typeTexts.Value)
                        {
                            known[text.Key] = text.Value;
                        }
                    }
                }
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
