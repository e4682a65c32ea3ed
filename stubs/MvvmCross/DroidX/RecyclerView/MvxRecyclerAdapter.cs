// Stands in for MvvmCross.DroidX.RecyclerView.MvxRecyclerAdapter of MvvmCross (the app names it not): the adapter of an MvxRecyclerView.
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Windows.Input;
using Android.Views;
using MvvmCross.Base;
using MvvmCross.Binding.Extensions;
using MvvmCross.DroidX.RecyclerView.ItemTemplates;
using MvvmCross.Logging;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using AndroidRecyclerView = AndroidX.RecyclerView.Widget.RecyclerView;

namespace MvvmCross.DroidX.RecyclerView
{
    /// <summary>
    /// One view type per layout the template selector gives; each holder's item view is inflated
    /// with its own binding context, whose DataContext is the item the holder is bound to. Taps on
    /// an item run ItemClick / ItemLongClick with the item. Changes of an INotifyCollectionChanged
    /// items source lay the list out again (on the UI thread).
    /// </summary>
    internal sealed class MvxRecyclerAdapter : AndroidRecyclerView.Adapter
    {
        private IEnumerable _itemsSource;
        private INotifyCollectionChanged _observedCollection;
        private IMvxTemplateSelector _itemTemplateSelector;

        public IEnumerable ItemsSource
        {
            get => _itemsSource;
            set
            {
                if (ReferenceEquals(_itemsSource, value))
                {
                    return;
                }

                if (_observedCollection != null)
                {
                    _observedCollection.CollectionChanged -= OnCollectionChanged;
                }

                _itemsSource = value;
                _observedCollection = value as INotifyCollectionChanged;
                if (_observedCollection != null)
                {
                    _observedCollection.CollectionChanged += OnCollectionChanged;
                }

                NotifyDataSetChanged();
            }
        }

        public IMvxTemplateSelector ItemTemplateSelector
        {
            get => _itemTemplateSelector;
            set
            {
                _itemTemplateSelector = value;
                NotifyDataSetChanged();
            }
        }

        public ICommand ItemClick { get; set; }

        public ICommand ItemLongClick { get; set; }

        public override int ItemCount => _itemsSource.Count();

        public object GetItem(int position)
        {
            return _itemsSource.ElementAt(position);
        }

        public override int GetItemViewType(int position)
        {
            return _itemTemplateSelector?.GetItemViewType(GetItem(position)) ?? 0;
        }

        /// <summary>
        /// A view type without a layout (a selector giving -1) gets an empty item view, reported as a warning.
        /// </summary>
        public override AndroidRecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var layoutId = _itemTemplateSelector?.GetItemLayoutId(viewType) ?? 0;
            var bindingContext = new MvxAndroidBindingContext(parent.Context, null);
            View itemView;
            if (layoutId > 0)
            {
                itemView = bindingContext.BindingInflate(layoutId, parent, false);
            }
            else
            {
                MvxLog.Warning($"MvxRecyclerView: no item layout for view type {viewType} (template selector {_itemTemplateSelector?.GetType().Name})");
                itemView = new View(parent.Context);
            }

            var holder = new MvxRecyclerViewHolder(itemView, bindingContext);
            holder.Click += OnItemClick;
            holder.LongClick += OnItemLongClick;
            return holder;
        }

        public override void OnBindViewHolder(AndroidRecyclerView.ViewHolder holder, int position)
        {
            ((IMvxRecyclerViewHolder)holder).DataContext = GetItem(position);
        }

        private void OnItemClick(object sender, EventArgs e)
        {
            Execute(ItemClick, ((IMvxRecyclerViewHolder)sender).DataContext);
        }

        private void OnItemLongClick(object sender, EventArgs e)
        {
            Execute(ItemLongClick, ((IMvxRecyclerViewHolder)sender).DataContext);
        }

        private static void Execute(ICommand command, object item)
        {
            if (command != null && command.CanExecute(item))
            {
                command.Execute(item);
            }
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            MvxMainThread.Run(NotifyDataSetChanged);
        }
    }
}
