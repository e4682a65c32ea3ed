// Stands in for Android.Content.Intent, IntentFilter, ComponentName and ClipData of Mono.Android: an action, data and extras naming what to start or broadcast.
using System;
using System.Collections.Generic;
using Android.OS;

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 0x1,
        ClearTask = 0x8000,
        ReorderToFront = 0x20000,
        ClearTop = 0x4000000,
        NewTask = 0x10000000,
        SingleTop = 0x20000000,
        NoHistory = 0x40000000
    }

    public partial class Intent : Java.Lang.Object, IParcelable
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionSendMultiple = "android.intent.action.SEND_MULTIPLE";
        public const string ActionDial = "android.intent.action.DIAL";
        public const string ActionGetContent = "android.intent.action.GET_CONTENT";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryLauncher = "android.intent.category.LAUNCHER";
        public const string CategoryOpenable = "android.intent.category.OPENABLE";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraStream = "android.intent.extra.STREAM";
        public const string ExtraEmail = "android.intent.extra.EMAIL";
        public const string ExtraTitle = "android.intent.extra.TITLE";
        public const string ExtraIntent = "android.intent.extra.INTENT";
        public const string ExtraAllowMultiple = "android.intent.extra.ALLOW_MULTIPLE";

        private readonly Bundle extras = new Bundle();
        private readonly List<string> categories = new List<string>();

        public Intent()
        {
        }

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        /// <summary>
        /// An explicit intent for an activity class of the app.
        /// </summary>
        public Intent(Context packageContext, Type type)
        {
            ActivityType = type;
            // The class name is the .NET full name of the type, whereas Mono.Android names the
            // Java class generated for it.
            Component = new ComponentName(packageContext?.PackageName, type.FullName);
        }

        public string Action { get; set; }

        public Android.Net.Uri Data { get; private set; }

        public string DataString => Data?.ToString();

        /// <summary>
        /// The MIME type.
        /// </summary>
        public string Type { get; private set; }

        public ActivityFlags Flags { get; set; }

        public ComponentName Component { get; private set; }

        public ClipData ClipData { get; set; }

        /// <summary>
        /// The .NET activity class an explicit intent names.
        /// </summary>
        internal Type ActivityType { get; private set; }

        public static Intent CreateChooser(Intent target, string title)
        {
            var chooser = new Intent(ActionChooser);
            chooser.extras.Put(ExtraIntent, target);
            if (title != null)
            {
                chooser.extras.PutString(ExtraTitle, title);
            }
            // Android's CreateChooser also copies the target's URI-grant flags and its ClipData
            // onto the chooser; this stub copies neither.
            return chooser;
        }

        public Intent SetAction(string action)
        {
            Action = action;
            return this;
        }

        public Intent SetData(Android.Net.Uri data)
        {
            Data = data;
            Type = null;
            return this;
        }

        public Intent SetType(string type)
        {
            Type = type;
            Data = null;
            return this;
        }

        public Intent SetDataAndType(Android.Net.Uri data, string type)
        {
            Data = data;
            Type = type;
            return this;
        }

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent AddCategory(string category)
        {
            if (!categories.Contains(category))
            {
                categories.Add(category);
            }
            return this;
        }

        public Intent SetComponent(ComponentName component)
        {
            Component = component;
            ActivityType = null;
            return this;
        }

        public Intent SetClassName(string packageName, string className)
        {
            return SetComponent(new ComponentName(packageName, className));
        }

        public Intent SetClass(Context packageContext, Type type)
        {
            SetComponent(new ComponentName(packageContext?.PackageName, type.FullName));
            ActivityType = type;
            return this;
        }

        public Intent PutExtra(string name, int value)
        {
            extras.PutInt(name, value);
            return this;
        }

        public Intent PutExtra(string name, bool value)
        {
            extras.PutBoolean(name, value);
            return this;
        }

        public Intent PutExtra(string name, string value)
        {
            extras.PutString(name, value);
            return this;
        }

        public Intent PutExtra(string name, string[] value)
        {
            extras.PutStringArray(name, value);
            return this;
        }

        public Intent PutExtra(string name, IParcelable value)
        {
            extras.PutParcelable(name, value);
            return this;
        }

        public Intent PutExtra(string name, Bundle value)
        {
            extras.PutBundle(name, value);
            return this;
        }

        public int GetIntExtra(string name, int defaultValue)
        {
            return extras.GetInt(name, defaultValue);
        }

        public string GetStringExtra(string name)
        {
            return extras.GetString(name);
        }

        public Bundle GetBundleExtra(string name)
        {
            return extras.GetBundle(name);
        }

        public override string ToString()
        {
            var parts = new List<string>();
            if (Action != null)
            {
                parts.Add("act=" + Action);
            }
            if (categories.Count > 0)
            {
                parts.Add("cat=[" + string.Join(",", categories) + "]");
            }
            if (Data != null)
            {
                parts.Add("dat=" + Data);
            }
            if (Type != null)
            {
                parts.Add("typ=" + Type);
            }
            if (Flags != 0)
            {
                parts.Add("flg=0x" + ((int)Flags).ToString("x"));
            }
            if (Component != null)
            {
                // Android prints the component as package/class in short form; here only the class
                // name is shown.
                parts.Add("cmp=" + Component.ClassName);
            }
            // Android's ToString shows only "(has extras)"; this stub writes every extra as
            // key=value, and a nested intent in full.
            foreach (var key in extras.KeySet())
            {
                var value = extras.Get(key);
                var shown = value switch
                {
                    string[] array => "[" + string.Join(", ", array) + "]",
                    Intent inner => inner.ToString(),
                    _ => value?.ToString()
                };
                parts.Add(key + "=" + shown);
            }
            return "Intent { " + string.Join(" ", parts) + " }";
        }
    }

    public sealed partial class ComponentName : Java.Lang.Object
    {
        public ComponentName(string packageName, string className)
        {
            PackageName = packageName;
            ClassName = className;
        }

        public string PackageName { get; }

        public string ClassName { get; }

        public override string ToString()
        {
            return "ComponentInfo{" + PackageName + "/" + ClassName + "}";
        }
    }

    public sealed partial class ClipData : Java.Lang.Object
    {
        private readonly List<Item> items = new List<Item>();

        /// <summary>
        /// The MIME types are ignored, while Android keeps them in the clip's description.
        /// </summary>
        public ClipData(string label, string[] mimeTypes, Item item)
        {
            Label = label;
            items.Add(item);
        }

        public string Label { get; }

        public int ItemCount => items.Count;

        public static ClipData NewRawUri(string label, Android.Net.Uri uri)
        {
            return new ClipData(label, new[] { "text/uri-list" }, new Item(uri));
        }

        public void AddItem(Item item)
        {
            items.Add(item);
        }

        public Item GetItemAt(int index)
        {
            return items[index];
        }

        public sealed partial class Item : Java.Lang.Object
        {
            public Item(Android.Net.Uri uri)
            {
                Uri = uri;
            }

            public Item(string text)
            {
                Text = text;
            }

            public Android.Net.Uri Uri { get; }

            public string Text { get; }
        }
    }

    public partial class IntentFilter : Java.Lang.Object
    {
        private readonly List<string> actions = new List<string>();

        public IntentFilter(string action)
        {
            actions.Add(action);
        }

        public bool HasAction(string action)
        {
            return actions.Contains(action);
        }
    }
}
