// Stands in for Android.Views.Window, ContextThemeWrapper and WindowManagerBadTokenException of Mono.Android: the window of an activity or dialog, with its decor and content frame.
using System;
using Android.Content;
using Android.OS;
using Android.Widget;

namespace Android.Views
{
    public partial class Window : Java.Lang.Object
    {
        private readonly FrameLayout decor;
        private readonly FrameLayout content;

        internal Window(Context context)
        {
            Context = context;
            decor = new FrameLayout(context) { OwnerWindow = this };
            content = new FrameLayout(context) { Id = Android.Resource.Id.Content };
            decor.AddView(content, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
            Token = new WindowToken();
        }

        public Context Context { get; }

        public View DecorView => decor;

        public View CurrentFocus { get; internal set; }

        public WindowManagerFlags Flags { get; private set; }

        internal IBinder Token { get; }

        /// <summary>
        /// The frame holding the content view (android:id/content).
        /// </summary>
        internal FrameLayout Content => content;

        internal bool HasContent => content.ChildCount > 0;

        public bool RequestFeature(WindowFeatures featureId)
        {
            if (HasContent)
            {
                throw new Android.Util.AndroidRuntimeException("requestFeature() must be called before adding content");
            }
            // Any feature is accepted and true is returned without enabling anything, where
            // Android returns false for a feature the window does not support.
            return true;
        }

        public void AddFlags(WindowManagerFlags flags)
        {
            Flags |= flags;
        }

        public void SetContentView(View view)
        {
            content.RemoveAllViews();
            if (view != null)
            {
                content.AddView(view, view.LayoutParameters ?? new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
            }
        }

        public void SetContentView(int layoutResId)
        {
            content.RemoveAllViews();
            LayoutInflater.From(Context).Inflate(layoutResId, content, true);
        }

        public View FindViewById(int id)
        {
            return decor.FindViewById(id);
        }

        private sealed class WindowToken : Java.Lang.Object, IBinder
        {
        }
    }

    public partial class ContextThemeWrapper : ContextWrapper
    {
        public ContextThemeWrapper()
        {
        }
    }

    public partial class WindowManagerBadTokenException : Android.Util.AndroidRuntimeException
    {
        public WindowManagerBadTokenException(string message)
            : base(message)
        {
        }
    }
}
