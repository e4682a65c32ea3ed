// Stands in for the phone's display: what the user sees, printed as text for the host (activities, the top one's views, fragments, dialogs, the page, other apps' screens, toasts and permission dialogs).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.App;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using AndroidX.ViewPager.Widget;
using Google.Android.Material.Tabs;

namespace AndroidHost.Ui
{
    /// <summary>
    /// Renders what the app shows as text and finds the views a touch would reach. Describe builds
    /// the text on the UI thread through Looper.OnMain, so it never reads views while a message is
    /// changing them. TopWindowRoot picks the window that takes touches: the top dialog of the top
    /// activity, else the activity's own window. With explain set, it throws when the app is
    /// hidden, in the background, or covered by a permission dialog or another app's screen.
    /// FindAll and Walk only visit views that are visible. printedExternals lives across calls, so
    /// an intent sent to another app is listed only in the first print after it was sent; toasts
    /// are handled the same way through Records.TakeNewToasts.
    /// </summary>
    public static class Screen
    {
        private static readonly HashSet<ExternalActivity> printedExternals = new HashSet<ExternalActivity>();

        /// <summary>
        /// The screen as text: the activity stack, the top activity's visible views as an indented tree
        /// (type, id name, text, checked state, the shown child of switchers and pagers, list items as #n),
        /// its fragments, the dialogs over it with their views and buttons, each WebView's URL and
        /// JSON.stringify(window.received) of its page, the intents sent to other apps since the last print,
        /// the results and permission answers the app waits for, and new toasts.
        /// </summary>
        public static string Describe()
        {
            return Looper.OnMain(DescribeNow);
        }

        /// <summary>
        /// The root view of the window that gets the user's touches: the top dialog of the top activity, else
        /// the activity's window.
        /// </summary>
        internal static View TopWindowRoot(bool explain)
        {
            var top = ActivityManager.TopActivity;
            if (top == null)
            {
                return explain ? throw new InvalidOperationException("The app shows no activity") : null;
            }
            if (explain && ActivityManager.InBackground)
            {
                throw new InvalidOperationException("The app is in the background (return first)");
            }
            if (explain && ActivityManager.PendingPermissionRequests.Any(r => r.Activity == top))
            {
                throw new InvalidOperationException("A permission dialog covers the app (allow or deny first)");
            }
            if (explain && ActivityManager.PendingResults.Any(r => r.Requester == top))
            {
                throw new InvalidOperationException("Another app's screen covers the app (answer the pending result first)");
            }
            var dialog = ActivityManager.TopDialog(top);
            return dialog != null ? dialog.Window.DecorView : top.Window.DecorView;
        }

        internal static List<View> FindAll(View root, string name)
        {
            var found = new List<View>();
            Walk(root, view =>
            {
                var idName = ResourceTable.IdName(view.Id);
                if (idName != null && (idName == name || idName == "android:" + name))
                {
                    found.Add(view);
                }
            });
            return found;
        }

        /// <summary>
        /// Visits the visible views the screen shows, in order.
        /// </summary>
        internal static void Walk(View view, Action<View> visit)
        {
            if (view.Visibility != ViewStates.Visible)
            {
                return;
            }
            visit(view);
            if (view is ViewGroup group && !(view is AbsSpinner))
            {
                foreach (var child in group.DisplayedChildren)
                {
                    Walk(child, visit);
                }
            }
        }

        private static string DescribeNow()
        {
            var text = new StringBuilder();
            var activities = ActivityManager.Activities;
            if (activities.Count == 0)
            {
                text.AppendLine("No activity: the app shows nothing.");
            }
            else
            {
                text.AppendLine("Activities (bottom first): " + string.Join(", ", activities.Select(a => a.GetType().Name + " [" + StateOf(a) + "]")));
            }
            if (ActivityManager.InBackground)
            {
                text.AppendLine("The app is in the background.");
            }
            var top = ActivityManager.TopActivity;
            if (top != null)
            {
                text.AppendLine(top.GetType().Name + (string.IsNullOrEmpty(top.Title) ? string.Empty : " \"" + top.Title + "\"") + ":");
                foreach (var child in top.Window.Content.DisplayedChildren)
                {
                    AppendTree(text, child, 1, null);
                }
                if (top is FragmentActivity fragmentActivity)
                {
                    var fragments = fragmentActivity.SupportFragmentManager.Fragments;
                    if (fragments.Count > 0)
                    {
                        text.AppendLine("Fragments:");
                        foreach (var fragment in fragments)
                        {
                            var place = fragment is DialogFragment dialogFragment && dialogFragment.ShowsDialog
                                ? "dialog"
                                : "in " + (ResourceTable.IdName(fragment.Id) ?? "0x" + fragment.Id.ToString("x"));
                            text.AppendLine("  " + fragment.GetType().Name + (fragment.Tag != null ? " tag=" + fragment.Tag : string.Empty)
                                + " (" + place + ", " + FragmentState(fragment) + ")");
                        }
                    }
                }
                foreach (var dialog in ActivityManager.DialogsOf(top))
                {
                    var fragment = (top as FragmentActivity)?.SupportFragmentManager.Fragments.OfType<DialogFragment>().FirstOrDefault(f => f.Dialog == dialog);
                    text.AppendLine("Dialog" + (fragment != null ? " of " + fragment.GetType().Name : " " + dialog.GetType().Name)
                        + (dialog.Title != null && !(dialog is AlertDialog) ? " \"" + dialog.Title + "\"" : string.Empty) + ":");
                    foreach (var child in dialog.Window.Content.DisplayedChildren)
                    {
                        AppendTree(text, child, 1, null);
                    }
                    if (dialog is AlertDialog)
                    {
                        var buttons = ButtonsOf(dialog);
                        if (buttons.Count > 0)
                        {
                            text.AppendLine("  buttons: " + string.Join(" ", buttons.Select((b, i) => "[#" + i + " " + ResourceTable.IdName(b.Id) + " \"" + b.Text + "\"]")));
                        }
                    }
                }
            }
            var externals = ActivityManager.ExternalIntents;
            var fresh = externals.Where(e => !printedExternals.Contains(e)).ToList();
            if (fresh.Count > 0)
            {
                text.AppendLine("Sent to other apps:");
                foreach (var external in fresh)
                {
                    printedExternals.Add(external);
                    text.AppendLine("  " + external.Intent + (external.Requester != null ? " (from " + external.Requester.GetType().Name + ", request " + external.RequestCode + ")" : string.Empty));
                }
            }
            foreach (var pending in ActivityManager.PendingResults)
            {
                text.AppendLine("Waiting for a result (request " + pending.RequestCode + " of " + pending.Requester.GetType().Name + "): " + pending.Intent);
            }
            foreach (var request in ActivityManager.PendingPermissionRequests)
            {
                text.AppendLine("Permission dialog (request " + request.RequestCode + " of " + request.Activity.GetType().Name + "): " + string.Join(", ", request.Permissions));
            }
            foreach (var toast in Records.TakeNewToasts())
            {
                text.AppendLine("Toast: \"" + toast + "\"");
            }
            return text.ToString();
        }

        internal static List<Button> ButtonsOf(Dialog dialog)
        {
            var panel = dialog.FindViewById(Android.Resource.Id.ButtonPanel) as ViewGroup;
            if (panel == null)
            {
                return new List<Button>();
            }
            return panel.DisplayedChildren.OfType<Button>().Where(b => b.Visibility == ViewStates.Visible).ToList();
        }

        private static void AppendTree(StringBuilder text, View view, int depth, string prefix)
        {
            if (view.Visibility != ViewStates.Visible)
            {
                return;
            }
            text.Append(new string(' ', depth * 2)).Append(prefix).AppendLine(Line(view));
            if (!(view is ViewGroup group) || view is AbsSpinner)
            {
                return;
            }
            var children = group.DisplayedChildren.ToList();
            for (int i = 0; i < children.Count; i++)
            {
                AppendTree(text, children[i], depth + 1, view is RecyclerView ? "#" + i + " " : null);
            }
        }

        private static string Line(View view)
        {
            var parts = new List<string> { TypeName(view) };
            var id = ResourceTable.IdName(view.Id);
            if (id != null)
            {
                parts.Add(id);
            }
            switch (view)
            {
                case EditText edit:
                    parts.Add(Quote(edit.Text));
                    if (edit.Text.Length == 0 && !string.IsNullOrEmpty(edit.Hint))
                    {
                        parts.Add("hint=" + Quote(edit.Hint));
                    }
                    break;
                case CompoundButton compound:
                    parts.Add(compound.Checked ? "[x]" : "[ ]");
                    if (compound.Text.Length > 0)
                    {
                        parts.Add(Quote(compound.Text));
                    }
                    break;
                case CheckedTextView checkedText:
                    parts.Add(checkedText.Checked ? "[x]" : "[ ]");
                    parts.Add(Quote(checkedText.Text));
                    break;
                case TextView textView:
                    if (textView.Text.Length > 0)
                    {
                        parts.Add(Quote(textView.Text));
                    }
                    else if (!string.IsNullOrEmpty(textView.Hint))
                    {
                        parts.Add("hint=" + Quote(textView.Hint));
                    }
                    break;
                case ImageView image when image.Drawable != null:
                    parts.Add("image=" + image.Drawable);
                    break;
                case WebView web:
                    parts.Add("url=" + (web.Url ?? "(none)"));
                    parts.Add("received=" + web.EvaluateNow("window.received"));
                    break;
                case ViewAnimator animator:
                    parts.Add("(shows child " + animator.DisplayedChild + " of " + animator.ChildCount + ")");
                    break;
                case AbsSpinner spinner:
                    var selectedText = spinner.ChildCount > 0 ? FirstText(spinner.GetChildAt(0)) : null;
                    parts.Add("(selected #" + spinner.SelectedItemPosition + " of " + spinner.Count + (selectedText != null ? ": " + Quote(selectedText) : string.Empty) + ")");
                    break;
                case TabLayout tabs:
                    parts.Add("tabs: " + string.Join(" ", tabs.Tabs.Select((t, i) => "[#" + i + " " + Quote(t.Text) + (t.IsSelected ? " selected" : string.Empty) + "]")));
                    break;
                case ViewPager pager:
                    parts.Add("(page " + pager.CurrentItem + " of " + (pager.Adapter?.Count ?? 0) + ")");
                    break;
                case ProgressBar progress when !progress.Indeterminate && progress is AbsSeekBar:
                    parts.Add("(" + progress.Progress + "/" + progress.Max + ")");
                    break;
            }
            if (!view.Enabled)
            {
                parts.Add("[disabled]");
            }
            return string.Join(" ", parts);
        }

        private static string FirstText(View view)
        {
            string found = null;
            Walk(view, v =>
            {
                if (found == null && v is TextView t && t.Text.Length > 0)
                {
                    found = t.Text;
                }
            });
            return found;
        }

        private static string TypeName(View view)
        {
            var name = view.GetType().Name;
            var tick = name.IndexOf('`');
            return tick < 0 ? name : name.Substring(0, tick);
        }

        private static string Quote(string value)
        {
            return "\"" + (value ?? string.Empty).Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\n", "\\n") + "\"";
        }

        private static string StateOf(Activity activity)
        {
            return activity.State switch
            {
                Activity.LifeState.Resumed => "resumed",
                Activity.LifeState.Started => "paused",
                Activity.LifeState.Created => "stopped",
                Activity.LifeState.Destroyed => "destroyed",
                _ => "starting"
            };
        }

        private static string FragmentState(AndroidX.Fragment.App.Fragment fragment)
        {
            return fragment.State switch
            {
                4 => "resumed",
                3 => "started",
                2 => "view created",
                1 => "created",
                _ => "not attached"
            };
        }
    }
}
