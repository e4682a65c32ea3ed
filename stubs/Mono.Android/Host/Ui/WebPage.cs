// Stands in for the WebView's browser engine: one loaded page, its scripts run by Jint with window as the global object (no DOM).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Android.Webkit;
using Jint;
using Jint.Native;
using Jint.Native.Json;
using Jint.Runtime;
using Jint.Runtime.Interop;

namespace AndroidHost.Ui
{
    /// <summary>
    /// Imitates the browser engine of one WebView page. It uses a Jint engine whose global object
    /// is window, and has no DOM. The constructor sets up console, the timer functions and a
    /// location object; the Prelude script builds location on a hidden __androidhost object. It
    /// then adds each registered interface object. Load runs the page's scripts and then onload.
    /// EvaluateToJson and DeliverFileChooserResult run further script, and Run sends any uncaught
    /// error to the view's console. Timer callbacks, navigation and interface calls are posted to
    /// the UI looper. Close clears alive, which stops those callbacks, console output and
    /// navigation.
    /// </summary>
    internal sealed class WebPage
    {
        private static readonly Regex ScriptBlock = new Regex(@"<script\b(?<attrs>[^>]*)>(?<body>.*?)</script\s*>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static readonly Regex Attribute = new Regex(@"\b(?<name>src|type)\s*=\s*(?:""(?<value>[^""]*)""|'(?<value>[^']*)'|(?<value>[^\s>]+))", RegexOptions.IgnoreCase);
        private static readonly Regex StackLine = new Regex(@":(?<line>\d+):\d+\)?\s*$", RegexOptions.Multiline);

        private const string Prelude = @"(function (host) {
    var location = {};
    Object.defineProperty(location, 'href', { get: function () { return host.url(); }, set: function (v) { host.navigate(String(v)); }, enumerable: true });
    ['protocol', 'host', 'hostname', 'pathname', 'search', 'hash', 'origin'].forEach(function (key) {
        Object.defineProperty(location, key, { get: function () { return host.part(key); }, enumerable: true });
    });
    location.assign = function (url) { host.navigate(String(url)); };
    location.replace = function (url) { host.navigate(String(url)); };
    location.reload = function () { host.navigate(host.url()); };
    location.toString = function () { return host.url(); };
    Object.defineProperty(window, 'location', { get: function () { return location; }, set: function (v) { host.navigate(String(v)); } });
})(__androidhost);";

        private readonly WebView view;
        private readonly Engine engine;
        private readonly bool scriptsEnabled;
        private readonly HashSet<int> clearedTimers = new HashSet<int>();
        private int nextTimer;
        private bool alive = true;

        public WebPage(WebView view, string url, IReadOnlyDictionary<string, Java.Lang.Object> interfaces, bool scriptsEnabled)
        {
            this.view = view;
            this.scriptsEnabled = scriptsEnabled;
            Url = url;
            engine = new Engine();
            engine.SetValue("window", engine.Global);
            engine.SetValue("self", engine.Global);
            engine.SetValue("console", MakeConsole());
            engine.SetValue("setTimeout", new ClrFunction(engine, "setTimeout", (self, args) => StartTimer(args, false)));
            engine.SetValue("setInterval", new ClrFunction(engine, "setInterval", (self, args) => StartTimer(args, true)));
            engine.SetValue("clearTimeout", new ClrFunction(engine, "clearTimeout", (self, args) => ClearTimer(args)));
            engine.SetValue("clearInterval", new ClrFunction(engine, "clearInterval", (self, args) => ClearTimer(args)));
            var host = new JsObject(engine);
            host.Set("url", new ClrFunction(engine, "url", (self, args) => Url));
            host.Set("part", new ClrFunction(engine, "part", (self, args) => UrlPart(TypeConverter.ToString(args.At(0)))));
            host.Set("navigate", new ClrFunction(engine, "navigate", (self, args) => Navigate(TypeConverter.ToString(args.At(0)))));
            engine.SetValue("__androidhost", host);
            engine.Execute(Prelude);
            foreach (var pair in interfaces)
            {
                engine.SetValue(pair.Key, MakeInterface(pair.Value));
            }
        }

        public string Url { get; }

        public void Close()
        {
            alive = false;
        }

        /// <summary>
        /// Runs the page's scripts in order, then window.onload.
        /// </summary>
        public void Load()
        {
            if (!Url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                return;
            }
            var path = LocalPath(Url);
            if (!File.Exists(path))
            {
                Log(ConsoleMessage.MessageLevel.Error, "Not allowed to load local resource: " + Url, 0);
                return;
            }
            if (!scriptsEnabled)
            {
                return;
            }
            var html = File.ReadAllText(path);
            var folder = Path.GetDirectoryName(path);
            // Only the script blocks are taken from the HTML, found by a regex. The markup is
            // never rendered, and there is no document object, so a script that uses it fails with
            // an uncaught error on the console.
            foreach (Match block in ScriptBlock.Matches(html))
            {
                var attributes = Attribute.Matches(block.Groups["attrs"].Value).ToDictionary(m => m.Groups["name"].Value.ToLowerInvariant(), m => m.Groups["value"].Value);
                // A "module" type is accepted but is run as a classic script through Execute, so
                // import and export statements fail, unlike in a browser.
                if (attributes.TryGetValue("type", out var type) && !IsJavaScript(type))
                {
                    continue;
                }
                if (attributes.TryGetValue("src", out var src))
                {
                    var file = ResolveScript(folder, src);
                    if (file == null || !File.Exists(file))
                    {
                        Log(ConsoleMessage.MessageLevel.Error, "Failed to load resource: " + src, 0);
                        continue;
                    }
                    Run(() => engine.Execute(File.ReadAllText(file), new Uri(file).AbsoluteUri), new Uri(file).AbsoluteUri);
                }
                else
                {
                    Run(() => engine.Execute(block.Groups["body"].Value, Url), Url);
                }
                if (!alive)
                {
                    return;
                }
            }
            var onload = engine.Global.Get("onload");
            if (onload.IsCallable())
            {
                Run(() => engine.Invoke(onload, engine.Global, new object[0]), Url);
            }
        }

        /// <summary>
        /// The script's value as JSON, "null" for undefined, a function or an uncaught error.
        /// </summary>
        public string EvaluateToJson(string script)
        {
            if (!scriptsEnabled && Url != "about:blank")
            {
                return "null";
            }
            JsValue result = JsValue.Undefined;
            Run(() => result = engine.Evaluate(script, Url), Url);
            var json = new JsonSerializer(engine).Serialize(result, JsValue.Undefined, JsValue.Undefined);
            return json.IsUndefined() ? "null" : json.ToString();
        }

        public void DeliverFileChooserResult(string[] paths)
        {
            var receiver = engine.Global.Get("onFileChooserResult");
            if (receiver.IsCallable())
            {
                var argument = paths == null ? JsValue.Null : JsValue.FromObject(engine, paths);
                Run(() => engine.Invoke(receiver, engine.Global, new object[] { argument }), Url);
            }
        }

        /// <summary>
        /// An uncaught error goes to the console, as a browser reports it.
        /// </summary>
        private void Run(Action script, string source)
        {
            try
            {
                script();
            }
            catch (JavaScriptException e)
            {
                Log(ConsoleMessage.MessageLevel.Error, "Uncaught " + TypeConverter.ToString(e.Error), e.Location.Start.Line, source);
            }
            catch (JintException e)
            {
                Log(ConsoleMessage.MessageLevel.Error, "Uncaught " + e.Message, 0, source);
            }
        }

        private JsObject MakeConsole()
        {
            var console = new JsObject(engine);
            foreach (var (name, level) in new[]
            {
                ("log", ConsoleMessage.MessageLevel.Log),
                ("info", ConsoleMessage.MessageLevel.Log),
                ("debug", ConsoleMessage.MessageLevel.Debug),
                ("warn", ConsoleMessage.MessageLevel.Warning),
                ("error", ConsoleMessage.MessageLevel.Error)
            })
            {
                console.Set(name, new ClrFunction(engine, name, (self, args) =>
                {
                    var text = string.Join(" ", args.Select(a => a.IsString() ? a.AsString() : TypeConverter.ToString(a)));
                    Log(level, text, CurrentLine());
                    return JsValue.Undefined;
                }));
            }
            return console;
        }

        private void Log(ConsoleMessage.MessageLevel level, string text, int line, string source = null)
        {
            if (alive)
            {
                view.Console(new ConsoleMessage(text, source ?? Url, line, level));
            }
        }

        private int CurrentLine()
        {
            var match = StackLine.Match(engine.Advanced.StackTrace ?? string.Empty);
            return match.Success ? int.Parse(match.Groups["line"].Value) : 0;
        }

        /// <summary>
        /// setTimeout(fn or code, ms, ...args) / setInterval: the callback is a message of the UI thread while the
        /// page is still shown.
        /// </summary>
        private JsValue StartTimer(JsValue[] args, bool repeat)
        {
            var id = ++nextTimer;
            var callback = args.At(0);
            var delay = args.Length > 1 ? (int)Math.Max(0, TypeConverter.ToNumber(args[1])) : 0;
            var extra = args.Skip(2).Cast<object>().ToArray();
            void Fire()
            {
                if (!alive || clearedTimers.Contains(id))
                {
                    return;
                }
                if (callback.IsCallable())
                {
                    Run(() => engine.Invoke(callback, engine.Global, extra), Url);
                }
                else
                {
                    Run(() => engine.Execute(TypeConverter.ToString(callback), Url), Url);
                }
                if (repeat)
                {
                    Looper.PostToMainDelayed(Fire, Math.Max(10, delay));
                }
            }
            Looper.PostToMainDelayed(Fire, delay);
            return id;
        }

        private JsValue ClearTimer(JsValue[] args)
        {
            var id = args.At(0);
            if (id.IsNumber())
            {
                clearedTimers.Add((int)id.AsNumber());
            }
            return JsValue.Undefined;
        }

        private JsValue Navigate(string url)
        {
            var target = Resolve(url);
            Looper.PostToMain(() =>
            {
                if (alive)
                {
                    view.NavigateFromPage(target);
                }
            });
            return JsValue.Undefined;
        }

        private string Resolve(string url)
        {
            if (Uri.TryCreate(url, UriKind.Absolute, out var absolute) && absolute.Scheme.Length > 1)
            {
                return url;
            }
            return Uri.TryCreate(Url, UriKind.Absolute, out var current) && Uri.TryCreate(current, url, out var relative) ? relative.AbsoluteUri : url;
        }

        private JsValue UrlPart(string part)
        {
            if (!Uri.TryCreate(Url, UriKind.Absolute, out var uri))
            {
                return string.Empty;
            }
            switch (part)
            {
                case "protocol":
                    return uri.Scheme + ":";
                case "host":
                    return uri.IsDefaultPort ? uri.Host : uri.Host + ":" + uri.Port;
                case "hostname":
                    return uri.Host;
                case "pathname":
                    return uri.AbsolutePath;
                case "search":
                    return uri.Query;
                case "hash":
                    return uri.Fragment;
                case "origin":
                    return uri.IsFile ? "null" : uri.GetLeftPart(UriPartial.Authority);
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// A JS object whose functions call the object's public [JavascriptInterface] or [Export] methods; each
        /// call is queued as its own message of the UI thread and returns undefined to the page.
        /// </summary>
        private JsObject MakeInterface(Java.Lang.Object target)
        {
            var bridge = new JsObject(engine);
            var methods = target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .Where(m => m.GetCustomAttribute<JavascriptInterfaceAttribute>() != null || m.GetCustomAttribute<Java.Interop.ExportAttribute>() != null)
                .GroupBy(m => m.GetCustomAttribute<Java.Interop.ExportAttribute>()?.Name ?? m.Name);
            foreach (var group in methods)
            {
                var overloads = group.ToList();
                bridge.Set(group.Key, new ClrFunction(engine, group.Key, (self, args) =>
                {
                    var method = overloads.FirstOrDefault(m => m.GetParameters().Length == args.Length)
                        ?? throw new JavaScriptException(engine.Intrinsics.Error, "Method not found");
                    var values = method.GetParameters().Select((p, i) => ToClr(args[i], p.ParameterType)).ToArray();
                    // Each call is queued on the UI thread and the page gets undefined at once. A
                    // real WebView runs a JavascriptInterface method synchronously on a background
                    // thread and hands its return value to the script.
                    Looper.PostToMain(() =>
                    {
                        try
                        {
                            method.Invoke(target, values);
                        }
                        catch (TargetInvocationException e) when (e.InnerException != null)
                        {
                            System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                        }
                    });
                    return JsValue.Undefined;
                }));
            }
            return bridge;
        }

        private static object ToClr(JsValue value, Type type)
        {
            if (value.IsNull() || value.IsUndefined())
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            if (type == typeof(Java.Lang.String) || type == typeof(Java.Lang.Object) || type == typeof(Java.Lang.ICharSequence))
            {
                return new Java.Lang.String(TypeConverter.ToString(value));
            }
            if (type == typeof(string))
            {
                return TypeConverter.ToString(value);
            }
            if (type == typeof(bool))
            {
                return TypeConverter.ToBoolean(value);
            }
            if (type.IsPrimitive)
            {
                return Convert.ChangeType(TypeConverter.ToNumber(value), type, System.Globalization.CultureInfo.InvariantCulture);
            }
            return value.ToObject();
        }

        private static bool IsJavaScript(string type)
        {
            var t = type.Trim().ToLowerInvariant();
            return t.Length == 0 || t == "text/javascript" || t == "application/javascript" || t == "module";
        }

        private static string ResolveScript(string folder, string src)
        {
            var clean = src.Split('?', '#')[0];
            if (clean.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                return LocalPath(clean);
            }
            if (clean.Contains("://"))
            {
                return null;
            }
            return Path.GetFullPath(Path.Combine(folder, Uri.UnescapeDataString(clean)));
        }

        private static string LocalPath(string fileUrl)
        {
            var path = fileUrl.Substring("file://".Length).Split('?', '#')[0];
            return Uri.UnescapeDataString(path);
        }
    }
}
