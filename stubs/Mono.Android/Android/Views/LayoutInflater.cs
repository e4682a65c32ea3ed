// Stands in for Android.Views.LayoutInflater of Mono.Android: builds views from the app's layout XML (the aapt source files under the resource table's res folder).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using Android.Content;
using Android.Util;
using Android.Widget;
using AndroidHost.Ui;

namespace Android.Views
{
    /// <summary>
    /// Element names: framework short names (TextView, Button ... of Android.Widget, Android.Views, Android.Webkit),
    /// or a class name matched case-insensitively against a view type's full .NET name or its [Register] name
    /// ("androidx.recyclerview.widget.RecyclerView", "mvvmcross.droidx.MvxRecyclerView",
    /// "com.google.android.material.tabs.TabLayout" without its "com."). Views are made with their
    /// (Context, IAttributeSet) constructor, then the inflater applies android:id, text, hint, visibility,
    /// checked, src, enabled, orientation and gravity. Every attribute (its namespace URI, name and raw value)
    /// reaches the view and the ViewCreated hook through the IAttributeSet.
    /// Stand-in extension point: the ViewCreated property (see there) is called for every view created, which
    /// is where binding code (MvvmCross's MvxBind, MvxItemTemplate ...) reads the app-namespace attributes.
    /// </summary>
    public partial class LayoutInflater : Java.Lang.Object
    {
        public const string AndroidNamespace = "http://schemas.android.com/apk/res/android";
        public const string AppNamespace = "http://schemas.android.com/apk/res-auto";

        /// <summary>
        /// Only these two framework layouts are built in, each as a bare TextView with id text1 and
        /// no style; any other id goes to the resource table, whereas Android ships every
        /// android.R.layout.
        /// </summary>
        private static readonly Dictionary<int, string> frameworkLayouts = new Dictionary<int, string>
        {
            [Android.Resource.Layout.SimpleSpinnerItem] =
                "<TextView xmlns:android='" + AndroidNamespace + "' android:id='@android:id/text1' android:layout_width='match_parent' android:layout_height='wrap_content' />",
            [Android.Resource.Layout.SimpleSpinnerDropDownItem] =
                "<TextView xmlns:android='" + AndroidNamespace + "' android:id='@android:id/text1' android:layout_width='match_parent' android:layout_height='wrap_content' />"
        };

        private static readonly object typeSync = new object();
        private static readonly Dictionary<string, Type> viewTypes = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
        private static int scannedAssemblies;

        internal LayoutInflater(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        /// <summary>
        /// Stand-in extension point (Android has none such; MvvmCross hooks a view factory there): called for
        /// every view this inflater creates from layout XML, after its attributes were applied and before its
        /// children are inflated and it is added to its parent, with the element's attributes. Binding code
        /// sets it on the inflater it inflates with (LayoutInflater.From(context) is one per context;
        /// CloneInContext gives a separate one).
        /// </summary>
        public Action<View, IAttributeSet> ViewCreated { get; set; }

        public static LayoutInflater From(Context context)
        {
            if (context == null)
            {
                // A null context throws IllegalArgumentException here, where Android's from fails
                // with a NullPointerException.
                throw new Java.Lang.IllegalArgumentException("context must not be null");
            }
            return context.Inflater;
        }

        public virtual LayoutInflater CloneInContext(Context newContext)
        {
            return new LayoutInflater(newContext);
        }

        /// <summary>
        /// With a root and attachToRoot the view is added to the root and the root is returned; with a root
        /// only, the view gets the root's kind of layout parameters.
        /// </summary>
        public virtual View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var (layout, source) = Load(resource);
            var element = layout.Root;
            try
            {
                if (element.Name.LocalName == "merge")
                {
                    if (root == null || !attachToRoot)
                    {
                        throw new InflateException("<merge /> can be used only with a valid ViewGroup root and attachToRoot=true");
                    }
                    InflateChildren(element, root, source);
                    return root;
                }
                var attrs = new XmlAttributeSet(element);
                var view = CreateView(element, attrs, source);
                var layoutParams = root?.GenerateLayoutParams(attrs);
                InflateChildren(element, view, source);
                if (root != null && attachToRoot)
                {
                    root.AddView(view, layoutParams);
                    return root;
                }
                // With no root, Android leaves the view's layout parameters unset; here it keeps
                // its own or gets ones read from the element, so they are never null.
                view.LayoutParameters = layoutParams ?? view.LayoutParameters ?? new ViewGroup.LayoutParams(attrs);
                return view;
            }
            catch (InflateException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new InflateException($"Binary XML file in {source}: {e.Message}", e);
            }
        }

        private (XDocument Layout, string Source) Load(int resource)
        {
            if (frameworkLayouts.TryGetValue(resource, out var builtIn))
            {
                return (XDocument.Parse(builtIn, LoadOptions.SetLineInfo), ResourceTable.NameOf(resource));
            }
            var file = ResourceTable.XmlFile(resource, "layout");
            if (file == null)
            {
                throw new Android.Content.Res.Resources.NotFoundException("Resource ID #0x" + resource.ToString("x") + " (no layout file"
                    + (ResourceTable.NameOf(resource) is { } name ? " for " + name : string.Empty) + ")");
            }
            return (XDocument.Load(file, LoadOptions.SetLineInfo), ResourceTable.NameOf(resource));
        }

        private void InflateChildren(XElement element, View parent, string source)
        {
            foreach (var childElement in element.Elements())
            {
                var name = childElement.Name.LocalName;
                // These tags are skipped, whereas Android gives the parent focus for
                // <requestFocus> and sets a tag on it for <tag>.
                if (name == "requestFocus" || name == "tag")
                {
                    continue;
                }
                if (!(parent is ViewGroup group))
                {
                    throw new InflateException($"{Position(childElement)} in {source}: {parent.GetType().Name} is no ViewGroup and cannot hold <{name}>");
                }
                var attrs = new XmlAttributeSet(childElement);
                var child = CreateView(childElement, attrs, source);
                var layoutParams = group.GenerateLayoutParams(attrs);
                InflateChildren(childElement, child, source);
                group.AddView(child, layoutParams);
            }
        }

        private View CreateView(XElement element, XmlAttributeSet attrs, string source)
        {
            var name = element.Name.LocalName;
            var type = ResolveViewType(name)
                ?? throw new InflateException($"{Position(element)} in {source}: Error inflating class {name} (no such view class)");
            View view;
            try
            {
                // A view without a (Context, IAttributeSet) constructor is still made through a
                // (Context) one, where Android fails to inflate it.
                var withAttrs = type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) });
                if (withAttrs != null)
                {
                    view = (View)withAttrs.Invoke(new object[] { Context, attrs });
                }
                else
                {
                    var plain = type.GetConstructor(new[] { typeof(Context) })
                        ?? throw new InflateException($"{Position(element)} in {source}: {type.FullName} has no (Context, IAttributeSet) constructor");
                    view = (View)plain.Invoke(new object[] { Context });
                }
            }
            catch (TargetInvocationException e)
            {
                throw new InflateException($"{Position(element)} in {source}: Error inflating class {name}", e.InnerException);
            }
            ApplyAttributes(view, element);
            ViewCreated?.Invoke(view, attrs);
            return view;
        }

        private static void ApplyAttributes(View view, XElement element)
        {
            // Only the android: attributes below take effect, set by the inflater after
            // construction; on Android each view reads its own attributes, styles and theme in its
            // constructor.
            foreach (var attribute in element.Attributes().Where(a => a.Name.NamespaceName == AndroidNamespace))
            {
                var value = attribute.Value;
                switch (attribute.Name.LocalName)
                {
                    case "id":
                        var id = ResourceTable.Resolve(value);
                        view.Id = id != 0 ? id : throw new InflateException("Unknown id " + value);
                        break;
                    case "text":
                        if (view is TextView textView)
                        {
                            textView.Text = ResourceTable.ResolveText(value);
                        }
                        break;
                    case "hint":
                        if (view is TextView hinted)
                        {
                            hinted.Hint = ResourceTable.ResolveText(value);
                        }
                        break;
                    case "visibility":
                        view.Visibility = value == "gone" ? ViewStates.Gone : value == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
                        break;
                    case "checked":
                        if (view is CompoundButton compound)
                        {
                            compound.Checked = value == "true";
                        }
                        else if (view is CheckedTextView checkedText)
                        {
                            checkedText.Checked = value == "true";
                        }
                        break;
                    case "src":
                        if (view is ImageView image)
                        {
                            image.SetImageResource(ResourceTable.Resolve(value));
                        }
                        break;
                    case "enabled":
                        view.Enabled = value != "false";
                        break;
                    case "orientation":
                        if (view is LinearLayout linear)
                        {
                            linear.Orientation = value == "vertical" ? Orientation.Vertical : Orientation.Horizontal;
                        }
                        break;
                    case "gravity":
                        var gravity = ParseGravity(value);
                        if (view is TextView gravityText)
                        {
                            gravityText.Gravity = gravity;
                        }
                        else if (view is LinearLayout gravityLinear)
                        {
                            gravityLinear.SetGravity(gravity);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Each part becomes an enum name, so center_horizontal|top gives CenterHorizontal | Top =
        /// 1 | 48 = 49; names the enum lacks, such as center or bottom, are dropped, where Android
        /// would center or align to the bottom.
        /// </summary>
        private static GravityFlags ParseGravity(string value)
        {
            var flags = GravityFlags.NoGravity;
            foreach (var part in value.Split('|'))
            {
                var name = string.Concat(part.Trim().Split('_').Select(p => p.Length == 0 ? p : char.ToUpperInvariant(p[0]) + p.Substring(1)));
                if (Enum.TryParse<GravityFlags>(name, out var flag))
                {
                    flags |= flag;
                }
            }
            return flags;
        }

        private static string Position(XElement element)
        {
            return "Binary XML file line #" + ((IXmlLineInfo)element).LineNumber;
        }

        /// <summary>
        /// The view class an element names; null when there is none.
        /// </summary>
        internal static Type ResolveViewType(string name)
        {
            lock (typeSync)
            {
                if (viewTypes.TryGetValue(name, out var known))
                {
                    return known;
                }
                Type type;
                if (name.IndexOf('.') < 0)
                {
                    type = new[] { "Android.Widget.", "Android.Views.", "Android.Webkit." }
                        .Select(ns => typeof(View).Assembly.GetType(ns + name))
                        .FirstOrDefault(t => t != null && typeof(View).IsAssignableFrom(t));
                }
                else
                {
                    type = FindViewClass(name);
                    if (type == null && ScanNewAssemblies())
                    {
                        type = FindViewClass(name);
                    }
                }
                if (type != null)
                {
                    viewTypes[name] = type;
                }
                return type;
            }
        }

        private static readonly Dictionary<string, Type> classNames = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);

        private static Type FindViewClass(string name)
        {
            if (scannedAssemblies == 0)
            {
                ScanNewAssemblies();
            }
            if (classNames.TryGetValue(name, out var type))
            {
                return type;
            }
            return name.StartsWith("com.", StringComparison.OrdinalIgnoreCase) && classNames.TryGetValue(name.Substring(4), out type) ? type : null;
        }

        private static bool ScanNewAssemblies()
        {
            var assemblies = AppDomain.CurrentDomain.GetAssemblies();
            if (assemblies.Length == scannedAssemblies)
            {
                return false;
            }
            scannedAssemblies = assemblies.Length;
            foreach (var assembly in assemblies)
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types.Where(t => t != null).ToArray();
                }
                foreach (var type in types.Where(t => !t.IsAbstract && !t.IsGenericTypeDefinition && typeof(View).IsAssignableFrom(t)))
                {
                    classNames.TryAdd(type.FullName.Replace('+', '.'), type);
                    var register = type.GetCustomAttribute<Android.Runtime.RegisterAttribute>(false);
                    if (register != null)
                    {
                        classNames.TryAdd(register.Name.Replace('/', '.').Replace('$', '.'), type);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// The attributes of one layout element.
        /// </summary>
        private sealed class XmlAttributeSet : IAttributeSet
        {
            private readonly List<XAttribute> attributes;
            private readonly int line;

            public XmlAttributeSet(XElement element)
            {
                attributes = element.Attributes().Where(a => !a.IsNamespaceDeclaration).ToList();
                line = ((IXmlLineInfo)element).LineNumber;
            }

            public string PositionDescription => "Binary XML file line #" + line;

            public string GetAttributeValue(string namespaceUri, string name)
            {
                return attributes.FirstOrDefault(a => a.Name.LocalName == name && a.Name.NamespaceName == (namespaceUri ?? string.Empty))?.Value;
            }

            public int GetAttributeResourceValue(string namespaceUri, string attribute, int defaultValue)
            {
                var id = ResourceTable.Resolve(GetAttributeValue(namespaceUri, attribute));
                return id != 0 ? id : defaultValue;
            }

            public int GetAttributeIntValue(string namespaceUri, string attribute, int defaultValue)
            {
                var value = GetAttributeValue(namespaceUri, attribute);
                if (value == null)
                {
                    return defaultValue;
                }
                return value.StartsWith("0x", StringComparison.OrdinalIgnoreCase)
                    ? Convert.ToInt32(value.Substring(2), 16)
                    : int.TryParse(value, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out var number) ? number : defaultValue;
            }

            public float GetAttributeFloatValue(string namespaceUri, string attribute, float defaultValue)
            {
                var value = GetAttributeValue(namespaceUri, attribute);
                return value != null && float.TryParse(value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var number)
                    ? number
                    : defaultValue;
            }
        }
    }

    public partial class InflateException : Android.Util.AndroidRuntimeException
    {
        public InflateException(string message)
            : base(message)
        {
        }

        public InflateException(string message, Exception cause)
            : base(message, cause)
        {
        }
    }
}
