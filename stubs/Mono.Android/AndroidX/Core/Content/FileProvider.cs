// Stands in for AndroidX.Core.Content.FileProvider of Xamarin.AndroidX.Core: content: URIs for the app's files, under the roots that the manifest's provider names in its paths resource.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using AndroidHost.Ui;

namespace AndroidX.Core.Content
{
    public class FileProvider : Java.Lang.Object
    {
        private static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";

        /// <summary>
        /// content://AUTHORITY/ROOT-NAME/PATH-UNDER-THE-ROOT; a file under none of the provider's roots, or an
        /// authority no provider of the manifest has, is refused.
        /// </summary>
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
        {
            var provider = AppPackage.Manifest?.Descendants("provider").FirstOrDefault(p => (string)p.Attribute(AndroidNs + "authorities") == authority)
                ?? throw new Java.Lang.IllegalArgumentException("Couldn't find meta-data for provider with authority " + authority);
            var paths = (string)provider.Elements("meta-data").First(m => (string)m.Attribute(AndroidNs + "name") == "android.support.FILE_PROVIDER_PATHS").Attribute(AndroidNs + "resource");
            var full = Path.GetFullPath(file.Path);
            foreach (var root in XDocument.Load(Path.Combine(ResourceTable.ResDirectory, paths.TrimStart('@') + ".xml")).Root.Elements())
            {
                var dir = root.Name.LocalName == "external-cache-path" ? context.ExternalCacheDir : null;
                var rootPath = dir == null ? null : Path.GetFullPath(Path.Combine(dir.Path, (string)root.Attribute("path") ?? string.Empty));
                if (rootPath != null && full.StartsWith(rootPath.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar, StringComparison.Ordinal))
                {
                    var relative = Path.GetRelativePath(rootPath, full).Replace(Path.DirectorySeparatorChar, '/');
                    return Android.Net.Uri.Parse("content://" + authority + "/" + Android.Net.Uri.Encode((string)root.Attribute("name"), string.Empty)
                        + "/" + Android.Net.Uri.Encode(relative, "/"));
                }
            }
            throw new Java.Lang.IllegalArgumentException("Failed to find configured root that contains " + full);
        }
    }
}
