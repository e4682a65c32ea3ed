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
        /// <summary>
        /// content://AUTHORITY/ROOT-NAME/PATH-UNDER-THE-ROOT; a file under none of the provider's roots, or an
        /// authority no provider of the manifest has, is refused.
        /// </summary>
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
        {
            var provider = AppPackage.Manifest?.Descendants("provider").FirstOrDefault(p => (string)p.Attribute(AppPackage.Android + "authorities") == authority)
                ?? throw new Java.Lang.IllegalArgumentException("Couldn't find meta-data for provider with authority " + authority);
            var paths = (string)provider.Elements("meta-data").First(m => (string)m.Attribute(AppPackage.Android + "name") == "android.support.FILE_PROVIDER_PATHS").Attribute(AppPackage.Android + "resource");
            var full = Path.GetFullPath(file.Path);
            foreach (var root in XDocument.Load(ResourceTable.XmlFile(ResourceTable.Resolve(paths), "xml")).Root.Elements("external-cache-path"))
            {
                var rootPath = Path.GetFullPath(Path.Combine(context.ExternalCacheDir.Path, (string)root.Attribute("path") ?? string.Empty));
                if (full.StartsWith(rootPath.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar, StringComparison.Ordinal))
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
