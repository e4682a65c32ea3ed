// Stands in for the Android.Widget layouts of Mono.Android (LinearLayout, FrameLayout, ScrollView, ViewAnimator, ViewSwitcher): containers, nothing is laid out.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public enum Orientation
    {
        Horizontal = 0,
        Vertical = 1
    }

    public partial class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context)
            : base(context)
        {
        }

        public LinearLayout(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
        }

        public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
            : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        public Orientation Orientation { get; set; } = Orientation.Horizontal;

        public GravityFlags Gravity { get; private set; } = GravityFlags.Start | GravityFlags.Top;

        /// <summary>
        /// Stores the flags exactly as given. Android's setGravity adds Start when no horizontal
        /// gravity is set and Top when no vertical gravity is set.
        /// </summary>
        public void SetGravity(GravityFlags gravity)
        {
            Gravity = gravity;
        }

        public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs)
        {
            return new LayoutParams(attrs);
        }

        public new partial class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height)
                : base(width, height)
            {
            }

            internal LayoutParams(IAttributeSet attrs)
                : base(attrs)
            {
                Weight = attrs.GetAttributeFloatValue(AndroidNamespace, "layout_weight", 0f);
            }

            public float Weight { get; set; }
        }
    }

    public partial class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context)
            : base(context)
        {
        }

        public FrameLayout(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
        }

        public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
            : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        protected FrameLayout(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }
    }

    public partial class ScrollView : FrameLayout
    {
        public ScrollView(Context context)
            : base(context)
        {
        }

        public ScrollView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public ScrollView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
            : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }
    }

    /// <summary>
    /// Shows one child: the displayed one is visible, the others gone.
    /// </summary>
    public partial class ViewAnimator : FrameLayout
    {
        private int whichChild;

        public ViewAnimator(Context context)
            : base(context)
        {
        }

        public ViewAnimator(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        /// <summary>
        /// Past the last child wraps to the first, below 0 to the last.
        /// </summary>
        public int DisplayedChild
        {
            get { return whichChild; }
            set
            {
                whichChild = value;
                if (value >= ChildCount)
                {
                    whichChild = 0;
                }
                else if (value < 0)
                {
                    whichChild = ChildCount - 1;
                }
                ShowOnly(whichChild);
            }
        }

        public override void AddView(View child, int index, ViewGroup.LayoutParams @params)
        {
            base.AddView(child, index, @params);
            if (ChildCount == 1)
            {
                child.Visibility = ViewStates.Visible;
            }
            else
            {
                child.Visibility = ViewStates.Gone;
            }
            if (index >= 0 && whichChild >= index && ChildCount > 1)
            {
                DisplayedChild = whichChild + 1;
            }
        }

        internal override IEnumerable<View> DisplayedChildren => GetChildAt(whichChild) is { } shown ? new[] { shown } : Enumerable.Empty<View>();

        private void ShowOnly(int childIndex)
        {
            for (int i = 0; i < ChildCount; i++)
            {
                GetChildAt(i).Visibility = i == childIndex ? ViewStates.Visible : ViewStates.Gone;
            }
        }
    }

    public partial class ViewSwitcher : ViewAnimator
    {
        public ViewSwitcher(Context context)
            : base(context)
        {
        }

        public ViewSwitcher(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }
    }
}
