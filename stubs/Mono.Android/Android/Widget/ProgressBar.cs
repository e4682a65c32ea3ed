// Stands in for Android.Widget.ProgressBar, SeekBar and RatingBar of Mono.Android: a value within a range, with the change events.
using System;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public partial class ProgressBar : View
    {
        private int progress;

        public ProgressBar(Context context)
            : base(context)
        {
        }

        public ProgressBar(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public bool Indeterminate { get; set; }

        /// <summary>
        /// Lowering Max here leaves a larger Progress unchanged; Android's setMax clamps the
        /// progress to the new maximum.
        /// </summary>
        public int Max { get; set; } = 100;

        public int Progress
        {
            get { return progress; }
            set
            {
                // Indeterminate is not checked here, whereas Android's setProgress changes nothing
                // while the bar is indeterminate.
                var next = Math.Max(0, Math.Min(Max, value));
                if (next == progress)
                {
                    return;
                }
                progress = next;
                OnProgressRefresh(next, false);
            }
        }

        internal virtual void OnProgressRefresh(int value, bool fromUser)
        {
        }
    }

    public abstract partial class AbsSeekBar : ProgressBar
    {
        protected AbsSeekBar(Context context)
            : base(context)
        {
        }

        protected AbsSeekBar(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }
    }

    public partial class SeekBar : AbsSeekBar
    {
        public SeekBar(Context context)
            : base(context)
        {
        }

        public SeekBar(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;

        internal override void OnProgressRefresh(int value, bool fromUser)
        {
            ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(this, value, fromUser));
        }

        public partial class ProgressChangedEventArgs : EventArgs
        {
            public ProgressChangedEventArgs(SeekBar seekBar, int progress, bool fromUser)
            {
                SeekBar = seekBar;
                Progress = progress;
                FromUser = fromUser;
            }

            public SeekBar SeekBar { get; }

            public int Progress { get; }

            public bool FromUser { get; }
        }
    }

    public partial class RatingBar : AbsSeekBar
    {
        private float rating;

        public RatingBar(Context context)
            : base(context)
        {
        }

        public RatingBar(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public event EventHandler<RatingBarChangeEventArgs> RatingBarChange;

        public int NumStars { get; set; } = 5;

        public float Rating
        {
            get { return rating; }
            set
            {
                // Keeps the clamped float exactly as given, whereas Android's setRating stores the
                // rating as whole progress steps, so fractions are rounded.
                var next = Math.Max(0, Math.Min(NumStars, value));
                if (next == rating)
                {
                    return;
                }
                rating = next;
                RatingBarChange?.Invoke(this, new RatingBarChangeEventArgs(this, next, false));
            }
        }

        public partial class RatingBarChangeEventArgs : EventArgs
        {
            public RatingBarChangeEventArgs(RatingBar ratingBar, float rating, bool fromUser)
            {
                RatingBar = ratingBar;
                Rating = rating;
                FromUser = fromUser;
            }

            public RatingBar RatingBar { get; }

            public float Rating { get; }

            public bool FromUser { get; }
        }
    }
}
