// Stands in for Google.Android.Material.Snackbar of Xamarin.Google.Android.Material: a message bar shown in a CoordinatorLayout (or the content frame) for its duration, one at a time.
using System;
using Android.Views;
using Android.Widget;
using AndroidHost.Ui;

namespace Google.Android.Material.Snackbar
{
    public abstract partial class BaseTransientBottomBar : Java.Lang.Object
    {
        public const int LengthIndefinite = -2;
        public const int LengthShort = -1;
        public const int LengthLong = 0;

        private static BaseTransientBottomBar current;
        private readonly ViewGroup target;
        private int shownGeneration;

        protected BaseTransientBottomBar(ViewGroup target, View view, int duration)
        {
            this.target = target;
            View = view;
            Duration = duration;
        }

        /// <summary>
        /// The bar's own layout (it holds the text as snackbar_text).
        /// </summary>
        public View View { get; }

        public int Duration { get; protected set; }

        public bool IsShown { get; private set; }

        /// <summary>
        /// Adds the bar to its parent; a bar already shown elsewhere goes. LENGTH_SHORT lasts 1.5 s,
        /// LENGTH_LONG 2.75 s, a positive duration that many milliseconds, LENGTH_INDEFINITE until dismissed.
        /// </summary>
        public virtual void Show()
        {
            if (current != null && current != this)
            {
                current.Dismiss();
            }
            current = this;
            if (View.Parent == null)
            {
                target.AddView(View);
            }
            IsShown = true;
            var generation = ++shownGeneration;
            var milliseconds = Duration == LengthShort ? 1500 : Duration == LengthLong ? 2750 : Duration;
            if (Duration != LengthIndefinite)
            {
                Looper.PostToMainDelayed(() =>
                {
                    if (generation == shownGeneration)
                    {
                        Dismiss();
                    }
                }, milliseconds);
            }
        }

        public virtual void Dismiss()
        {
            if (!IsShown)
            {
                return;
            }
            IsShown = false;
            shownGeneration++;
            target.RemoveView(View);
            if (current == this)
            {
                current = null;
            }
        }
    }

    public sealed partial class Snackbar : BaseTransientBottomBar
    {
        private readonly TextView text;
        private readonly Button action;

        private Snackbar(ViewGroup target, LinearLayout layout, TextView text, Button action, int duration)
            : base(target, layout, duration)
        {
            this.text = text;
            this.action = action;
        }

        public string Text => text.Text;

        /// <summary>
        /// The bar goes into the first CoordinatorLayout up from the view, else the window's content frame.
        /// </summary>
        public static Snackbar Make(View view, string text, int duration)
        {
            ViewGroup fallback = null;
            ViewGroup target = null;
            for (var current = view; current != null; current = current.Parent as View)
            {
                if (current is AndroidX.CoordinatorLayout.Widget.CoordinatorLayout coordinator)
                {
                    target = coordinator;
                    break;
                }
                if (current is FrameLayout frame && frame.Id == global::Android.Resource.Id.Content)
                {
                    fallback = frame;
                }
            }
            target ??= fallback ?? throw new Java.Lang.IllegalArgumentException("No suitable parent found from the given view. Please provide a valid view.");
            var context = view.Context;
            var layout = new LinearLayout(context);
            var message = new TextView(context) { Id = ResourceTable.FindOrCreate("id", "snackbar_text"), Text = text };
            var button = new Button(context) { Id = ResourceTable.FindOrCreate("id", "snackbar_action"), Visibility = ViewStates.Gone };
            layout.AddView(message);
            layout.AddView(button);
            return new Snackbar(target, layout, message, button, duration);
        }

        public Snackbar SetDuration(int duration)
        {
            Duration = duration;
            return this;
        }

        /// <summary>
        /// The action button: a tap calls the listener and dismisses the bar.
        /// </summary>
        public Snackbar SetAction(string actionText, Action<View> clickHandler)
        {
            action.Text = actionText;
            var hasAction = !string.IsNullOrEmpty(actionText) && clickHandler != null;
            action.Visibility = hasAction ? ViewStates.Visible : ViewStates.Gone;
            if (hasAction)
            {
                action.Click += (sender, e) =>
                {
                    clickHandler(action);
                    Dismiss();
                };
            }
            return this;
        }
    }
}
