// Stands in for MvvmCross.DroidX.RecyclerView (IMvxRecyclerViewHolder, MvxRecyclerViewHolder) of MvvmCross: a recycler view item whose bindings see the item.
using System;
using Android.Views;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using AndroidRecyclerView = AndroidX.RecyclerView.Widget.RecyclerView;

namespace MvvmCross.DroidX.RecyclerView
{
    public interface IMvxRecyclerViewHolder : IMvxBindingContextOwner
    {
        /// <summary>The item shown; the bindings of the item view follow it.</summary>
        object DataContext { get; set; }

        /// <summary>Raised when the item view is tapped.</summary>
        event EventHandler Click;

        /// <summary>Raised when the item view is long-pressed.</summary>
        event EventHandler LongClick;
    }

    /// <summary>
    /// The item view listens for taps only while someone listens to Click / LongClick.
    /// </summary>
    public class MvxRecyclerViewHolder : AndroidRecyclerView.ViewHolder, IMvxRecyclerViewHolder, IMvxAndroidBindingContextOwner
    {
        private EventHandler _click;
        private EventHandler _longClick;

        public MvxRecyclerViewHolder(View itemView, IMvxAndroidBindingContext context)
            : base(itemView)
        {
            BindingContext = context;
        }

        public IMvxBindingContext BindingContext { get; set; }

        public object DataContext
        {
            get => BindingContext.DataContext;
            set => BindingContext.DataContext = value;
        }

        public event EventHandler Click
        {
            add
            {
                if (_click == null)
                {
                    ItemView.Click += OnItemViewClick;
                }

                _click += value;
            }
            remove
            {
                _click -= value;
                if (_click == null)
                {
                    ItemView.Click -= OnItemViewClick;
                }
            }
        }

        public event EventHandler LongClick
        {
            add
            {
                if (_longClick == null)
                {
                    ItemView.LongClick += OnItemViewLongClick;
                }

                _longClick += value;
            }
            remove
            {
                _longClick -= value;
                if (_longClick == null)
                {
                    ItemView.LongClick -= OnItemViewLongClick;
                }
            }
        }

        private void OnItemViewClick(object sender, EventArgs e)
        {
            _click?.Invoke(this, EventArgs.Empty);
        }

        private void OnItemViewLongClick(object sender, View.LongClickEventArgs e)
        {
            var handler = _longClick;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
                e.Handled = true;
            }
        }
    }
}
