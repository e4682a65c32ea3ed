// Stands in for MvvmCross.Platforms.Android.Binding.Views (IMvxAdapter, IMvxAdapterWithChangedEvent) of MvvmCross: list adapters whose items and item layouts are bindable.
using System;
using System.Collections;
using System.Collections.Specialized;
using Android.Widget;

namespace MvvmCross.Platforms.Android.Binding.Views
{
    public interface IMvxAdapter : IListAdapter, ISpinnerAdapter
    {
        IEnumerable ItemsSource { get; set; }

        /// <summary>The layout of an item (its bindings see the item as DataContext).</summary>
        int ItemTemplateId { get; set; }

        /// <summary>The layout of an item in a spinner's drop-down list.</summary>
        int DropDownItemTemplateId { get; set; }

        /// <summary>The item at the position, as the items source holds it.</summary>
        object GetRawItem(int position);
    }

    public interface IMvxAdapterWithChangedEvent : IMvxAdapter
    {
        /// <summary>Raised (on the UI thread) after the items or the items source changed.</summary>
        event EventHandler<NotifyCollectionChangedEventArgs> DataSetChanged;
    }
}
