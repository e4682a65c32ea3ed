// Stands in for the Android.Views enums and small types of Mono.Android the code and the layouts use (values as on Android).
using System;

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8
    }

    [Flags]
    public enum GravityFlags
    {
        NoGravity = 0,
        CenterHorizontal = 1,
        Left = 3,
        Right = 5,
        FillHorizontal = 7,
        CenterVertical = 16,
        Center = 17,
        Top = 48,
        Bottom = 80,
        FillVertical = 112,
        Fill = 119,
        Start = 8388611,
        End = 8388613
    }

    public enum LayoutDirection
    {
        Ltr = 0,
        Rtl = 1,
        Inherit = 2,
        Locale = 3
    }

    public enum WindowFeatures
    {
        OptionsPanel = 0,
        NoTitle = 1,
        Progress = 2,
        ActionBar = 8,
        ActionBarOverlay = 9
    }

    [Flags]
    public enum WindowManagerFlags
    {
        KeepScreenOn = 0x80,
        Fullscreen = 0x400,
        ForceNotFullscreen = 0x800,
        Secure = 0x2000,
        TranslucentStatus = 0x4000000
    }

    [Flags]
    public enum StatusBarVisibility
    {
        Visible = 0,
        Hidden = 1
    }

    [Flags]
    public enum SoftInput
    {
        StateUnspecified = 0,
        StateHidden = 2,
        StateAlwaysHidden = 3,
        StateVisible = 4,
        AdjustResize = 0x10,
        AdjustPan = 0x20,
        AdjustNothing = 0x30
    }

    public enum Keycode
    {
        Home = 3,
        Back = 4,
        Enter = 66,
        Menu = 82
    }

    public enum KeyEventActions
    {
        Down = 0,
        Up = 1
    }

    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Move = 2,
        Cancel = 3
    }

    public enum MeasureSpecMode
    {
        Unspecified = 0,
        Exactly = 1073741824,
        AtMost = -2147483648
    }

    public partial class KeyEvent : Java.Lang.Object
    {
        public KeyEvent(KeyEventActions action, Keycode code)
        {
            Action = action;
            KeyCode = code;
        }

        public KeyEventActions Action { get; }

        public Keycode KeyCode { get; }
    }

    public sealed partial class MotionEvent : Java.Lang.Object
    {
        internal MotionEvent(MotionEventActions action, float x, float y)
        {
            Action = action;
            X = x;
            Y = y;
        }

        public MotionEventActions Action { get; }

        public MotionEventActions ActionMasked => Action;

        public float X { get; }

        public float Y { get; }

        public float GetX()
        {
            return X;
        }

        public float GetY()
        {
            return Y;
        }
    }

    /// <summary>
    /// A size with a mode, as handed to OnMeasure; nothing is measured on the host.
    /// </summary>
    public static partial class MeasureSpec
    {
        public static int MakeMeasureSpec(int size, MeasureSpecMode mode)
        {
            return (size & 0x3FFFFFFF) | ((int)mode & unchecked((int)0xC0000000));
        }

        public static MeasureSpecMode GetMode(int measureSpec)
        {
            return (MeasureSpecMode)(measureSpec & unchecked((int)0xC0000000));
        }

        public static int GetSize(int measureSpec)
        {
            return measureSpec & 0x3FFFFFFF;
        }
    }

    /// <summary>
    /// Property changes apply at once; there are no frames to animate on the host.
    /// </summary>
    public sealed partial class ViewPropertyAnimator : Java.Lang.Object
    {
        private readonly View view;

        internal ViewPropertyAnimator(View view)
        {
            this.view = view;
        }

        public ViewPropertyAnimator TranslationX(float value)
        {
            view.TranslationX = value;
            return this;
        }

        public ViewPropertyAnimator SetDuration(long duration)
        {
            return this;
        }

        public void Start()
        {
        }
    }

    public partial interface IViewParent
    {
        IViewParent Parent { get; }
    }
}
