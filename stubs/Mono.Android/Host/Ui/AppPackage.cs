// Stands in for the installed app's package record: name and version read from the app's AndroidManifest.xml.
using System.Xml.Linq;

namespace AndroidHost.Ui
{
    public static class AppPackage
    {
        internal static readonly XNamespace Android = "http://schemas.android.com/apk/res/android";

        public static string PackageName { get; set; } = "com.androidhost.app";

        public static string VersionName { get; set; } = "1.0";

        public static int VersionCode { get; set; } = 1;

        /// <summary>
        /// The manifest's root element; null before Load.
        /// </summary>
        public static XElement Manifest { get; private set; }

        /// <summary>
        /// Reads package, android:versionCode and android:versionName of the manifest's root element.
        /// </summary>
        public static void Load(string manifestPath)
        {
            var manifest = Manifest = XDocument.Load(manifestPath).Root;
            PackageName = (string)manifest.Attribute("package") ?? PackageName;
            VersionName = (string)manifest.Attribute(Android + "versionName") ?? VersionName;
            if (int.TryParse((string)manifest.Attribute(Android + "versionCode"), out var code))
            {
                VersionCode = code;
            }
        }

    }
}
