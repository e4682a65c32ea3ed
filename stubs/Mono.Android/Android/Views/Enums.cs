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
        Top = 48,
        Start = 8388611
    }

    public enum LayoutDirection
    {
        Ltr = 0,
        Rtl = 1
    }

    public enum WindowFeatures
    {
        NoTitle = 1
    }

    [Flags]
    public enum WindowManagerFlags
    {
        Fullscreen = 0x400
    }

    [Flags]
    public enum StatusBarVisibility
    {
        Visible = 0
    }

    [Flags]
    public enum SoftInput
    {
        AdjustResize = 0x10,
        AdjustNothing = 0x30
    }

    public enum Keycode
    {
        Back = 4
    }

    public enum KeyEventActions
    {
        Down = 0,
        Up = 1
    }

    public enum MotionEventActions
    {
        Down = 0,
        Up = 1
    }

    public enum MeasureSpecMode
    {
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

        public float X { get; }

        public float Y { get; }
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
    }

    public partial interface IViewParent
    {
    }
}
