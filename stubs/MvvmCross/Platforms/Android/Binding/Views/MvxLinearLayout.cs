// Stands in for MvvmCross.Platforms.Android.Binding.Views.MvxLinearLayout of MvvmCross: a LinearLayout whose children are an adapter's item views.
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Windows.Input;
using Android.Content;
using Android.Util;
using Android.Widget;
using MvvmCross.Binding.Attributes;

namespace MvvmCross.Platforms.Android.Binding.Views
{
    /// <summary>
    /// Whenever the adapter's items change, the children are made again: one item view per item
    /// (an item without a view is left out). Tapping an item view runs ItemClick with the item.
    /// The layout's MvxItemTemplate attribute, when given, is the adapter's item template.
    /// </summary>
    public class MvxLinearLayout : LinearLayout
    {
        private IMvxAdapterWithChangedEvent _adapter;

        public MvxLinearLayout(Context context, IAttributeSet attrs, IMvxAdapterWithChangedEvent adapter)
            : base(context, attrs)
        {
            var itemTemplateId = MvxAttributeHelpers.ReadListItemTemplateId(context, attrs);
            if (adapter != null && itemTemplateId > 0)
            {
                adapter.ItemTemplateId = itemTemplateId;
            }

            Adapter = adapter;
        }

        public IMvxAdapterWithChangedEvent Adapter
        {
            get => _adapter;
            set
            {
                if (_adapter == value)
                {
                    return;
                }

                if (_adapter != null)
                {
                    _adapter.DataSetChanged -= OnDataSetChanged;
                    if (value != null)
                    {
                        value.ItemsSource = _adapter.ItemsSource;
                        value.ItemTemplateId = _adapter.ItemTemplateId;
                    }
                }

                _adapter = value;
                if (_adapter != null)
                {
                    _adapter.DataSetChanged += OnDataSetChanged;
                }

                RebuildChildren();
            }
        }

        [MvxSetToNullAfterBinding]
        public IEnumerable ItemsSource
        {
            get => Adapter?.ItemsSource;
            set => Adapter.ItemsSource = value;
        }

        public ICommand ItemClick { get; set; }

        private void OnDataSetChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Every change, whatever its Action, throws away and rebuilds all item views in this
            // stub, unlike MvvmCross, which adds, removes, replaces or moves only the views of the
            // changed items and refills everything only on Reset.
            RebuildChildren();
        }

        private void RebuildChildren()
        {
            RemoveAllViews();
            var adapter = _adapter;
            if (adapter == null)
            {
                return;
            }

            for (var position = 0; position < adapter.Count; position++)
            {
                var item = adapter.GetRawItem(position);
                var child = adapter.GetView(position, null, this);
                if (child == null)
                {
                    continue;
                }

                child.Click += (sender, e) => ExecuteItemClick(item);
                AddView(child);
            }
        }

        private void ExecuteItemClick(object item)
        {
            var command = ItemClick;
            if (command != null && command.CanExecute(item))
            {
                command.Execute(item);
            }
        }
    }
}
