// Stands in for Android.Widget.ImageView and ImageButton of Mono.Android: the drawable shown, from a resource, a bitmap or a drawable.
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public partial class ImageView : View
    {
        public ImageView(Context context)
            : base(context)
        {
        }

        public ImageView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public ImageView(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
        }

        public Drawable Drawable { get; private set; }

        /// <summary>
        /// An id that names no drawable shows nothing (Android logs "Unable to find resource").
        /// </summary>
        public void SetImageResource(int resId)
        {
            try
            {
                Drawable = resId == 0 ? null : Resources.GetDrawable(resId);
            }
            catch (Android.Content.Res.Resources.NotFoundException)
            {
                Log.Warn("ImageView", "Unable to find resource: " + resId);
                Drawable = null;
            }
        }

        public void SetImageDrawable(Drawable drawable)
        {
            Drawable = drawable;
        }

        public void SetImageBitmap(Bitmap bm)
        {
            // A null bitmap leaves Drawable null in this stub, unlike Android, which still sets a
            // BitmapDrawable holding no bitmap; each call here also makes a new drawable.
            Drawable = bm == null ? null : new BitmapDrawable(Resources, bm);
        }
    }

    public partial class ImageButton : ImageView
    {
        public ImageButton(Context context)
            : base(context)
        {
            Clickable = true;
            Focusable = true;
        }

        public ImageButton(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            Clickable = true;
            Focusable = true;
        }
    }
}
