// Stands in for MvvmCross.Platforms.Android.Binding.Views.MvxAdapterWithChangedEvent of MvvmCross: an MvxAdapter that tells its view when its items changed.
using System;
using System.Collections.Specialized;
using Android.Content;

namespace MvvmCross.Platforms.Android.Binding.Views
{
    public class MvxAdapterWithChangedEvent : MvxAdapter, IMvxAdapterWithChangedEvent
    {
        public MvxAdapterWithChangedEvent(Context context)
            : base(context)
        {
        }

        public event EventHandler<NotifyCollectionChangedEventArgs> DataSetChanged;

        protected override void OnItemsSourceChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsSourceChanged(e);
            DataSetChanged?.Invoke(this, e);
        }
    }
}
