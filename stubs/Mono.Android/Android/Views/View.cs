// Stands in for Android.Views.View of Mono.Android: a plain object with the properties and events of a view; nothing is measured or drawn.
using System;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
    public partial class View : Java.Lang.Object
    {
        public const int NoId = -1;

        private static int nextGeneratedId = 1;

        private EventHandler click;
        private ViewGroup.LayoutParams layoutParameters;

        public View(Context context)
        {
            Context = context;
        }

        public View(Context context, IAttributeSet attrs)
            : this(context)
        {
        }

        public View(Context context, IAttributeSet attrs, int defStyleAttr)
            : this(context)
        {
        }

        public View(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
            : this(context)
        {
        }

        protected View(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
            Context = Android.App.Application.Context;
        }

        public Context Context { get; }

        public Resources Resources => Context?.Resources ?? Resources.Shared;

        public virtual int Id { get; set; } = NoId;

        public virtual ViewStates Visibility { get; set; } = ViewStates.Visible;

        public virtual bool Enabled { get; set; } = true;

        public bool Clickable { get; set; }

        public bool LongClickable { get; set; }

        public bool Focusable { get; set; }

        public string ContentDescription { get; set; }

        public float TranslationX { get; set; }

        public LayoutDirection LayoutDirection { get; set; } = LayoutDirection.Ltr;

        public StatusBarVisibility SystemUiVisibility { get; set; }

        public bool SaveFromParentEnabled { get; set; } = true;

        /// <summary>
        /// False: the host never runs a layout designer.
        /// </summary>
        public bool IsInEditMode => false;

        public ViewGroup.LayoutParams LayoutParameters
        {
            get { return layoutParameters; }
            set { layoutParameters = value; }
        }

        public IViewParent Parent { get; internal set; }

        public View RootView
        {
            get
            {
                var view = this;
                while (view.Parent is View parent)
                {
                    view = parent;
                }
                return view;
            }
        }

        /// <summary>
        /// The token of the window the view is in; null while detached.
        /// </summary>
        public IBinder WindowToken => RootView.OwnerWindow?.Token;

        public int MeasuredWidth { get; private set; }

        public int MeasuredHeight { get; private set; }

        /// <summary>
        /// The colour SetBackgroundColor gave; null when none was set.
        /// </summary>
        internal Color? BackgroundColor { get; private set; }

        internal int BackgroundResource { get; private set; }

        /// <summary>
        /// Set on the root view of a window.
        /// </summary>
        internal Window OwnerWindow { get; set; }

        /// <summary>
        /// Setting a listener makes the view clickable, as on Android.
        /// </summary>
        public event EventHandler Click
        {
            add
            {
                click += value;
                Clickable = true;
            }
            remove
            {
                click -= value;
            }
        }

        public event EventHandler<LongClickEventArgs> LongClick
        {
            add
            {
                LongClickable = true;
            }
            remove
            {
            }
        }

        /// <summary>
        /// Raised for each touch event (down, up) before the view handles it; Handled starts true, so a
        /// handler that leaves it keeps the touch from the view (no click).
        /// </summary>
        public event EventHandler<TouchEventArgs> Touch;

        public static int GenerateViewId()
        {
            return System.Threading.Interlocked.Increment(ref nextGeneratedId) + 0x00FFFFFF;
        }

        public virtual bool PerformClick()
        {
            var handler = click;
            if (handler == null)
            {
                return false;
            }
            handler(this, EventArgs.Empty);
            return true;
        }

        public View FindViewById(int id)
        {
            return id == NoId ? null : FindViewTraversal(id);
        }

        public T FindViewById<T>(int id)
            where T : View
        {
            return (T)FindViewById(id);
        }

        internal virtual View FindViewTraversal(int id)
        {
            return Id == id ? this : null;
        }

        public virtual void SetBackgroundColor(Color color)
        {
            BackgroundColor = color;
            BackgroundResource = 0;
        }

        public ViewPropertyAnimator Animate()
        {
            return new ViewPropertyAnimator(this);
        }

        /// <summary>
        /// Gives the view the window's focus (the window's CurrentFocus).
        /// </summary>
        public bool RequestFocus()
        {
            var window = RootView.OwnerWindow;
            if (window == null || Visibility != ViewStates.Visible || !Enabled)
            {
                return false;
            }
            window.CurrentFocus = this;
            return true;
        }

        /// <summary>
        /// Nothing is measured on the host: the view takes the sizes the specs name.
        /// </summary>
        protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            SetMeasuredDimension(MeasureSpec.GetSize(widthMeasureSpec), MeasureSpec.GetSize(heightMeasureSpec));
        }

        protected void SetMeasuredDimension(int measuredWidth, int measuredHeight)
        {
            MeasuredWidth = measuredWidth;
            MeasuredHeight = measuredHeight;
        }

        /// <summary>
        /// A finger's tap on this view: the touch goes to this view and, while unhandled, to its parents; the
        /// first enabled clickable one clicks. True when some view took the touch.
        /// </summary>
        internal bool DispatchTap()
        {
            for (var view = this; view != null; view = view.Parent as View)
            {
                if (view.TakeTouch())
                {
                    return true;
                }
            }
            return false;
        }

        private bool TakeTouch()
        {
            var touch = Enabled ? Touch : null;
            var downHandled = false;
            if (touch != null)
            {
                var down = new TouchEventArgs(true, new MotionEvent(MotionEventActions.Down, 0, 0));
                touch(this, down);
                downHandled = down.Handled;
            }
            if (!downHandled && !Clickable && !LongClickable)
            {
                return false;
            }
            var upHandled = false;
            if (touch != null)
            {
                var up = new TouchEventArgs(true, new MotionEvent(MotionEventActions.Up, 0, 0));
                touch(this, up);
                upHandled = up.Handled;
            }
            if (Focusable && Enabled)
            {
                RequestFocus();
            }
            if (!downHandled && !upHandled && Enabled && Clickable)
            {
                PerformClick();
            }
            return true;
        }

        public partial class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e)
            {
                Handled = handled;
                Event = e;
            }

            public bool Handled { get; set; }

            public MotionEvent Event { get; }
        }

        public partial class LongClickEventArgs : EventArgs
        {
            public LongClickEventArgs(bool handled)
            {
                Handled = handled;
            }

            public bool Handled { get; set; }
        }
    }
}
