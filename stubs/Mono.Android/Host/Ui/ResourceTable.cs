// Stands in for the app's compiled resource table (resources.arsc): names and values of the resource ids of the app's generated Resource class and its res/ folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Linq;

namespace AndroidHost.Ui
{
    /// <summary>
    /// Maps resource ids to "type/name" (framework ones as "android:type/name") and back, and holds the values
    /// of res/values/*.xml. The host calls Load with the app's Resource class (nested Layout, Id, String, Color,
    /// Dimension, Drawable, Style, Mipmap, Attribute ... holding int fields) and the folder of the aapt sources.
    /// </summary>
    public static class ResourceTable
    {
        private const int FirstDynamicId = 0x7F7F0000;

        private static readonly object sync = new object();
        private static readonly Dictionary<int, string> names = new Dictionary<int, string>();
        private static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        private static readonly Dictionary<string, XElement> values = new Dictionary<string, XElement>();
        private static int nextDynamicId = FirstDynamicId;

        static ResourceTable()
        {
            foreach (var (type, name, id) in Android.Resource.Entries)
            {
                Register("android:" + type + "/" + name, id);
            }
        }

        /// <summary>
        /// The res folder of the app (layout/, values/, drawable*/ ...); null before Load.
        /// </summary>
        public static string ResDirectory { get; private set; }

        public static void Load(Type resourceClass, string resDirectory)
        {
            lock (sync)
            {
                foreach (var nested in resourceClass.GetNestedTypes(BindingFlags.Public | BindingFlags.NonPublic))
                {
                    var type = AaptType(nested.Name);
                    if (type == null)
                    {
                        continue;
                    }
                    foreach (var field in nested.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
                    {
                        Register(type + "/" + field.Name, (int)field.GetValue(null));
                    }
                }
                ResDirectory = resDirectory;
                values.Clear();
                var valuesDir = Path.Combine(resDirectory, "values");
                if (Directory.Exists(valuesDir))
                {
                    foreach (var file in Directory.GetFiles(valuesDir, "*.xml").OrderBy(f => f, StringComparer.Ordinal))
                    {
                        ReadValues(XDocument.Load(file).Root);
                    }
                }
            }
        }

        /// <summary>
        /// "type/name" ("android:type/name" for the framework's), or null for an unknown id.
        /// </summary>
        public static string NameOf(int id)
        {
            lock (sync)
            {
                return names.TryGetValue(id, out var name) ? name : null;
            }
        }

        /// <summary>
        /// The entry name of an id ("webview", "android:text1"); null for an unknown id.
        /// </summary>
        public static string IdName(int id)
        {
            var name = NameOf(id);
            if (name == null)
            {
                return null;
            }
            var slash = name.IndexOf('/');
            return name.StartsWith("android:", StringComparison.Ordinal) ? "android:" + name.Substring(slash + 1) : name.Substring(slash + 1);
        }

        /// <summary>
        /// The id a reference such as "@string/app_name", "@+id/button" or "@android:id/text1" names; "@+id/x"
        /// gives a new id when the table has none. 0 for a value that is no reference, or an unknown name.
        /// </summary>
        public static int Resolve(string reference)
        {
            if (string.IsNullOrEmpty(reference) || (reference[0] != '@' && reference[0] != '?'))
            {
                return 0;
            }
            var create = reference.StartsWith("@+", StringComparison.Ordinal);
            var body = reference.Substring(create ? 2 : 1);
            if (body.StartsWith("*", StringComparison.Ordinal))
            {
                body = body.Substring(1);
            }
            var framework = body.StartsWith("android:", StringComparison.Ordinal);
            if (framework)
            {
                body = body.Substring("android:".Length);
            }
            var slash = body.IndexOf('/');
            if (slash < 0)
            {
                return 0;
            }
            var type = body.Substring(0, slash);
            var name = body.Substring(slash + 1).Replace('.', '_');
            if (type == "+id")
            {
                type = "id";
            }
            var key = (framework ? "android:" : string.Empty) + type + "/" + name;
            var id = FindKey(key);
            // A missing "@+id/x" gets its number while the app runs, counting up from
            // FirstDynamicId and skipping any id already registered. Android instead has aapt
            // assign every such id when the app is built, so no id is created at run time.
            if (id == 0 && create && type == "id")
            {
                id = NewId(key);
            }
            return id;
        }

        /// <summary>
        /// The id of "type/name", given a new number when the app's table has none (ids the code makes up).
        /// </summary>
        internal static int FindOrCreate(string type, string name)
        {
            var key = type + "/" + name;
            var id = FindKey(key);
            return id != 0 ? id : NewId(key);
        }

        internal static string GetString(int id)
        {
            return DecodeString(Value(id, "string"));
        }

        internal static int GetColor(int id)
        {
            var element = Value(id, "color");
            return ParseColor(element.Value.Trim(), id);
        }

        internal static float GetDimension(int id)
        {
            var element = Value(id, "dimen");
            return ParseDimension(element.Value.Trim(), id);
        }

        /// <summary>
        /// The text of an attribute value: a "@string/..." reference resolved, "\@" and "\?" unescaped.
        /// </summary>
        internal static string ResolveText(string raw)
        {
            if (raw == null)
            {
                return null;
            }
            if (raw.StartsWith("@", StringComparison.Ordinal))
            {
                var id = Resolve(raw);
                if (id == 0)
                {
                    throw new Android.Content.Res.Resources.NotFoundException("Unknown resource " + raw);
                }
                return GetString(id);
            }
            return raw.StartsWith("\\@", StringComparison.Ordinal) || raw.StartsWith("\\?", StringComparison.Ordinal) ? raw.Substring(1) : raw;
        }

        /// <summary>
        /// res/TYPE/NAME.xml (or the first TYPE-* folder holding it) for an id of that type (layout, xml).
        /// </summary>
        internal static string XmlFile(int id, string type)
        {
            var name = EntryOf(id, type);
            return name == null ? null : FindFile(new[] { type }, name, ".xml");
        }

        /// <summary>
        /// The drawable*/ or mipmap*/ file for a drawable or mipmap id; null when there is none.
        /// </summary>
        internal static string DrawableFile(int id)
        {
            var name = NameOf(id);
            // Framework drawables ("android:drawable/...") get no file here. Android loads them
            // from the system's own resources.
            if (name == null || ResDirectory == null || name.StartsWith("android:", StringComparison.Ordinal))
            {
                return null;
            }
            var slash = name.IndexOf('/');
            var type = name.Substring(0, slash);
            if (type != "drawable" && type != "mipmap")
            {
                return null;
            }
            return FindFile(new[] { type }, name.Substring(slash + 1), null);
        }

        internal static bool IsType(int id, string type)
        {
            var name = NameOf(id);
            return name != null && (name.StartsWith(type + "/", StringComparison.Ordinal) || name.StartsWith("android:" + type + "/", StringComparison.Ordinal));
        }

        internal static Android.Content.Res.Resources.NotFoundException NotFound(int id)
        {
            return new Android.Content.Res.Resources.NotFoundException("Resource ID #0x" + id.ToString("x"));
        }

        private static int FindKey(string key)
        {
            lock (sync)
            {
                return ids.TryGetValue(key, out var id) ? id : 0;
            }
        }

        private static int NewId(string key)
        {
            lock (sync)
            {
                if (ids.TryGetValue(key, out var existing))
                {
                    return existing;
                }
                while (names.ContainsKey(nextDynamicId))
                {
                    nextDynamicId++;
                }
                var id = nextDynamicId++;
                Register(key, id);
                return id;
            }
        }

        private static void Register(string key, int id)
        {
            names[id] = key;
            ids[key] = id;
        }

        private static string EntryOf(int id, string type)
        {
            var name = NameOf(id);
            return name != null && name.StartsWith(type + "/", StringComparison.Ordinal) ? name.Substring(type.Length + 1) : null;
        }

        private static string FindFile(string[] folderPrefixes, string name, string extension)
        {
            if (ResDirectory == null || !Directory.Exists(ResDirectory))
            {
                return null;
            }
            // Candidate folders are tried shortest name first, then in ordinal order, so "layout"
            // wins over "layout-land" and "drawable-hdpi" over "drawable-xxhdpi". Android instead
            // picks the folder whose qualifiers best match the device's configuration.
            var folders = Directory.GetDirectories(ResDirectory)
                .Where(d => folderPrefixes.Any(p => Path.GetFileName(d) == p || Path.GetFileName(d).StartsWith(p + "-", StringComparison.Ordinal)))
                .OrderBy(d => Path.GetFileName(d).Length)
                .ThenBy(d => d, StringComparer.Ordinal);
            foreach (var folder in folders)
            {
                var file = Directory.GetFiles(folder)
                    .FirstOrDefault(f => Path.GetFileName(f).Split('.')[0] == name && (extension == null || f.EndsWith(extension, StringComparison.Ordinal)));
                if (file != null)
                {
                    return file;
                }
            }
            return null;
        }

        private static XElement Value(int id, string type)
        {
            var name = EntryOf(id, type);
            lock (sync)
            {
                if (name != null && values.TryGetValue(type + "/" + name, out var element))
                {
                    return element;
                }
            }
            throw NotFound(id);
        }

        private static void ReadValues(XElement resources)
        {
            foreach (var element in resources.Elements())
            {
                var name = ((string)element.Attribute("name"))?.Replace('.', '_');
                if (name == null)
                {
                    continue;
                }
                var type = element.Name.LocalName;
                if (type == "item")
                {
                    type = (string)element.Attribute("type");
                }
                // Only string, color and dimen values are kept, and id items only get an id. Bool,
                // integer, array, plurals and style entries are skipped, although Android's table
                // holds them too.
                switch (type)
                {
                    case "string":
                    case "color":
                    case "dimen":
                        values[type + "/" + name] = element;
                        FindOrCreate(type, name);
                        break;
                    case "id":
                        FindOrCreate("id", name);
                        break;
                }
            }
        }

        private static string DecodeString(XElement element)
        {
            var raw = string.Concat(element.DescendantNodes().OfType<XText>().Select(t => t.Value));
            var trimmed = raw.Trim();
            if (trimmed.StartsWith("@", StringComparison.Ordinal))
            {
                var id = Resolve(trimmed);
                if (id != 0)
                {
                    return GetString(id);
                }
            }
            var builder = new StringBuilder();
            var quoted = false;
            var pendingSpace = false;
            for (int i = 0; i < raw.Length; i++)
            {
                var c = raw[i];
                if (c == '\\' && i + 1 < raw.Length)
                {
                    AppendSpace(builder, ref pendingSpace);
                    var next = raw[++i];
                    switch (next)
                    {
                        case 'n':
                            builder.Append('\n');
                            break;
                        case 't':
                            builder.Append('\t');
                            break;
                        case 'u' when i + 4 < raw.Length:
                            builder.Append((char)int.Parse(raw.Substring(i + 1, 4), NumberStyles.HexNumber));
                            i += 4;
                            break;
                        default:
                            builder.Append(next);
                            break;
                    }
                }
                else if (c == '"')
                {
                    AppendSpace(builder, ref pendingSpace);
                    quoted = !quoted;
                }
                else if (!quoted && char.IsWhiteSpace(c))
                {
                    pendingSpace = builder.Length > 0;
                }
                else
                {
                    AppendSpace(builder, ref pendingSpace);
                    builder.Append(c);
                }
            }
            return builder.ToString();
        }

        private static void AppendSpace(StringBuilder builder, ref bool pendingSpace)
        {
            if (pendingSpace)
            {
                builder.Append(' ');
                pendingSpace = false;
            }
        }

        internal static int ParseColor(string text, int id = 0)
        {
            var reference = Resolve(text);
            if (reference != 0)
            {
                return GetColor(reference);
            }
            switch (text)
            {
                case "@android:color/white":
                    return unchecked((int)0xFFFFFFFF);
                case "@android:color/black":
                    return unchecked((int)0xFF000000);
                case "@android:color/transparent":
                    return 0;
            }
            if (!text.StartsWith("#", StringComparison.Ordinal))
            {
                throw NotFound(id);
            }
            var hex = text.Substring(1);
            if (hex.Length == 3 || hex.Length == 4)
            {
                hex = string.Concat(hex.Select(c => new string(c, 2)));
            }
            var value = uint.Parse(hex, NumberStyles.HexNumber);
            return unchecked((int)(hex.Length == 6 ? value | 0xFF000000 : value));
        }

        /// <summary>
        /// In pixels at density 1 (160 dpi): dp, dip, sp and px are equal.
        /// </summary>
        internal static float ParseDimension(string text, int id = 0)
        {
            var reference = Resolve(text);
            if (reference != 0)
            {
                return GetDimension(reference);
            }
            var unitStart = text.Length;
            while (unitStart > 0 && char.IsLetter(text[unitStart - 1]))
            {
                unitStart--;
            }
            var number = float.Parse(text.Substring(0, unitStart), CultureInfo.InvariantCulture);
            switch (text.Substring(unitStart))
            {
                // pt, in and mm are converted at a fixed 160 dpi here, while Android scales them
                // by the display's xdpi. For example, "10pt" gives 10 * 160 / 72, about 22.2.
                case "pt":
                    return number * 160f / 72f;
                case "in":
                    return number * 160f;
                case "mm":
                    return number * 160f / 25.4f;
                default:
                    return number;
            }
        }

        private static string AaptType(string nestedClassName)
        {
            switch (nestedClassName)
            {
                case "Attribute":
                    return "attr";
                case "Dimension":
                    return "dimen";
                case "Boolean":
                    return "bool";
                case "Animation":
                    return "anim";
                case "Styleable":
                    return null;
                default:
                    return nestedClassName.ToLowerInvariant();
            }
        }
    }
}
