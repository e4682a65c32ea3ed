/*
 * A frame layout that slides its child with id ContentView sideways to reveal whatever sits
 * beneath it, keeping a single open flag. Opening moves the content right by MaxOffset pixels and
 * closing moves it back to 0, both through the view's property animator.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid.Controls
{

    public class FlyOutContainer : FrameLayout
    {
        private bool opened = false;

        /// <summary>
        /// Pixel width from the prejoice_max_width dimension, truncated to int and set by every
        /// constructor through Initialize.
        /// </summary>
        private int MaxOffset;

        public FlyOutContainer(Context context): base(context)
        {
            Initialize(context);
        }

        public FlyOutContainer(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(context);
        }

        public FlyOutContainer(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize(context);
        }

        public FlyOutContainer(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            Initialize(context);
        }


        private void Initialize(Context context)
        {
            MaxOffset = (int)context.Resources.GetDimension(Resource.Dimension.prejoice_max_width);
        }
        private View ContentView
        {
            get { return FindViewById(Resource.Id.ContentView); }
        }

        private View MenuView
        {
            get { return FindViewById(Resource.Id.MenuView); }
        }

        /// <summary>
        /// Opened and AnimatedOpened read the same flag and differ only in the animated argument
        /// they pass to SetOpened.
        /// </summary>
        public bool Opened
        {
            get
            {
                return this.opened;
            }
            set
            {
                SetOpened(value, false);
            }
        }

        public bool AnimatedOpened
        {
            get
            {
                return this.opened;
            }
            set
            {
                SetOpened(value, true);
            }
        }

        /// <summary>
        /// Requires a child with id ContentView in the layout; if FindViewById returns null, the
        /// Animate call throws.
        /// </summary>
        public void SetOpened(bool opened, bool animated = true)
        {
            this.opened = opened;
            ContentView.Animate().TranslationX(opened ? MaxOffset : 0);
        }
    }
}
