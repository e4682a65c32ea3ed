// Stands in for the user's fingers on the phone: taps, typing, the back, home and recent-apps keys, and answers to the system's permission dialogs and other apps' screens.
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AndroidX.ViewPager.Widget;
using Google.Android.Material.Tabs;

namespace AndroidHost.Ui
{
    /// <summary>
    /// Targets are id names of views in the top window (the top dialog, else the top activity): "name", or
    /// "name#n" for the n-th item of a RecyclerView, Spinner, TabLayout, ViewPager or other view group (its n-th
    /// shown child), else the n-th view of that name; "#n" alone is the n-th button of the top AlertDialog.
    /// Everything runs on the UI thread; an unknown target throws InvalidOperationException.
    /// </summary>
    public static class Input
    {
        /// <summary>
        /// A finger's tap: the touch goes to the view and, while unhandled, to its parents; the first enabled
        /// clickable one clicks (a CheckBox or Switch toggles first). For an item: a list item is tapped, a
        /// spinner's item picked, a tab or page selected.
        /// </summary>
        public static void Tap(string target)
        {
            Looper.OnMain(() =>
            {
                var root = Screen.TopWindowRoot(true);
                var (name, index) = ParseTarget(target);
                if (name.Length == 0)
                {
                    var dialog = ActivityManager.TopDialog(ActivityManager.TopActivity) ?? throw new InvalidOperationException("No dialog is shown");
                    var buttons = Screen.ButtonsOf(dialog);
                    var button = buttons.ElementAtOrDefault(index) ?? throw new InvalidOperationException("The dialog has no button #" + index);
                    button.DispatchTap();
                    return;
                }
                var matches = Screen.FindAll(root, name);
                var view = matches.FirstOrDefault() ?? throw new InvalidOperationException("No view '" + name + "' on the screen");
                if (index < 0)
                {
                    view.DispatchTap();
                    return;
                }
                switch (view)
                {
                    case AbsSpinner spinner:
                        if (index >= spinner.Count)
                        {
                            throw new InvalidOperationException(name + " has " + spinner.Count + " items");
                        }
                        spinner.SetSelection(index);
                        break;
                    case TabLayout tabs:
                        (tabs.GetTabAt(index) ?? throw new InvalidOperationException(name + " has " + tabs.TabCount + " tabs")).Select();
                        break;
                    case ViewPager pager:
                        pager.SetCurrentItem(index, true);
                        break;
                    case ViewGroup group:
                        var child = group.DisplayedChildren.Where(c => c.Visibility == ViewStates.Visible).ElementAtOrDefault(index)
                            ?? throw new InvalidOperationException(name + " shows no item #" + index);
                        child.DispatchTap();
                        break;
                    default:
                        (matches.ElementAtOrDefault(index) ?? throw new InvalidOperationException("No view '" + name + "' #" + index + " on the screen")).DispatchTap();
                        break;
                }
            });
        }

        /// <summary>
        /// Types into a text field: it takes the focus and its text becomes the given one (the text-watcher
        /// events fire once). A target that names a view group means the first text field in it (e.g. "custom"
        /// for an AlertDialog's own view); an empty target, the first text field of the top window.
        /// </summary>
        public static void Type(string target, string text)
        {
            Looper.OnMain(() =>
            {
                var named = string.IsNullOrEmpty(target) ? Screen.TopWindowRoot(true) : Resolve(target);
                var view = named as TextView ?? FirstTextField(named) ?? throw new InvalidOperationException((string.IsNullOrEmpty(target) ? "The screen" : target) + " has no text field");
                if (!view.Enabled)
                {
                    throw new InvalidOperationException(target + " is disabled");
                }
                view.RequestFocus();
                view.Text = text;
            });
        }

        public static void Back()
        {
            ActivityManager.Back();
        }

        public static void Home()
        {
            ActivityManager.Home();
        }

        public static void Return()
        {
            ActivityManager.Return();
        }

        /// <summary>
        /// Allow on the oldest permission dialog.
        /// </summary>
        public static void AllowPermissions()
        {
            ActivityManager.AnswerPermissionRequest(true);
        }

        public static void DenyPermissions()
        {
            ActivityManager.AnswerPermissionRequest(false);
        }

        /// <summary>
        /// The other app the app waits on returns these files (a content: URI each; several also as ClipData),
        /// or is cancelled when none are given.
        /// </summary>
        public static void AnswerResult(params string[] paths)
        {
            if (paths == null || paths.Length == 0)
            {
                ActivityManager.AnswerPendingResult(Result.Canceled, null);
                return;
            }
            var uris = paths.Select(ContentFiles.Publish).ToList();
            var data = new Intent();
            if (uris.Count == 1)
            {
                data.SetData(uris[0]);
            }
            else
            {
                var clip = ClipData.NewRawUri(null, uris[0]);
                foreach (var uri in uris.Skip(1))
                {
                    clip.AddItem(new ClipData.Item(uri));
                }
                data.ClipData = clip;
            }
            ActivityManager.AnswerPendingResult(Result.Ok, data);
        }

        /// <summary>
        /// The user taps the file input of the page in the WebView (the first one shown, or the named one).
        /// </summary>
        public static void OpenPageFileChooser(string webView = null)
        {
            FindWebView(webView).ShowFileChooser();
        }

        /// <summary>
        /// Runs a script in the page of the WebView (the first one shown, or the named one), as the page itself
        /// would (e.g. "window.pushToNative({...})").
        /// </summary>
        public static void RunPageScript(string script, string webView = null)
        {
            var view = FindWebView(webView);
            Looper.OnMain(() => view.EvaluateJavascript(script, null));
        }

        private static EditText FirstTextField(View root)
        {
            EditText found = null;
            Screen.Walk(root, v => found ??= v as EditText);
            return found;
        }

        internal static (string Name, int Index) ParseTarget(string target)
        {
            var hash = target.LastIndexOf('#');
            if (hash < 0)
            {
                return (target.Trim(), -1);
            }
            if (!int.TryParse(target.Substring(hash + 1), out var index) || index < 0)
            {
                throw new InvalidOperationException("Bad target '" + target + "' (name, name#n or #n)");
            }
            return (target.Substring(0, hash).Trim(), index);
        }

        private static View Resolve(string target)
        {
            var root = Screen.TopWindowRoot(true);
            var (name, index) = ParseTarget(target);
            var matches = Screen.FindAll(root, name);
            return (index < 0 ? matches.FirstOrDefault() : matches.ElementAtOrDefault(index))
                ?? throw new InvalidOperationException("No view '" + target + "' on the screen");
        }

        private static WebView FindWebView(string target)
        {
            return Looper.OnMain(() =>
            {
                if (target != null)
                {
                    return Resolve(target) as WebView ?? throw new InvalidOperationException(target + " is no WebView");
                }
                WebView found = null;
                Screen.Walk(Screen.TopWindowRoot(true), v => found ??= v as WebView);
                if (found == null)
                {
                    var top = ActivityManager.TopActivity;
                    if (top != null)
                    {
                        Screen.Walk(top.Window.DecorView, v => found ??= v as WebView);
                    }
                }
                return found ?? throw new InvalidOperationException("No WebView on the screen");
            });
        }
    }
}
