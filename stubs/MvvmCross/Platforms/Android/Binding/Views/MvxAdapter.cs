// Stands in for MvvmCross.Platforms.Android.Binding.Views.MvxAdapter of MvvmCross: a list adapter over an items source, each item's view inflated with its bindings.
using System.Collections;
using System.Collections.Specialized;
using System.Runtime.CompilerServices;
using Android.Content;
using Android.Views;
using Android.Widget;
using MvvmCross.Base;
using MvvmCross.Binding.Attributes;
using MvvmCross.Binding.Extensions;
using MvvmCross.Logging;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace MvvmCross.Platforms.Android.Binding.Views
{
    /// <summary>
    /// GetView inflates the item template (ItemTemplateId) in a binding context of its own whose
    /// DataContext is the item; a view handed back for the same template is reused with the new
    /// item. A template without any MvxBind whose root is a TextView (Android's simple spinner
    /// items) shows the item's ToString().
    /// Changes of an INotifyCollectionChanged items source are passed on as NotifyDataSetChanged
    /// on the UI thread.
    /// </summary>
    public class MvxAdapter : BaseAdapter, IMvxAdapter
    {
        private readonly ConditionalWeakTable<View, ItemView> _itemViews = new ConditionalWeakTable<View, ItemView>();
        private IEnumerable _itemsSource;
        private INotifyCollectionChanged _observedCollection;
        private int _itemTemplateId;
        private int _dropDownItemTemplateId;

        public MvxAdapter(Context context)
        {
            Context = context;
        }

        protected Context Context { get; }

        [MvxSetToNullAfterBinding]
        public virtual IEnumerable ItemsSource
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
                    _observedCollection.CollectionChanged -= OnItemsSourceCollectionChanged;
                }

                _itemsSource = value;
                _observedCollection = value as INotifyCollectionChanged;
                if (_observedCollection != null)
                {
                    _observedCollection.CollectionChanged += OnItemsSourceCollectionChanged;
                }

                OnItemsSourceChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }

        public int ItemTemplateId
        {
            get => _itemTemplateId;
            set
            {
                if (_itemTemplateId != value)
                {
                    _itemTemplateId = value;
                    OnItemsSourceChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                }
            }
        }

        public int DropDownItemTemplateId
        {
            get => _dropDownItemTemplateId;
            set
            {
                if (_dropDownItemTemplateId != value)
                {
                    _dropDownItemTemplateId = value;
                    OnItemsSourceChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                }
            }
        }

        public override int Count => _itemsSource.Count();

        public virtual object GetRawItem(int position)
        {
            return _itemsSource == null || position < 0 || position >= Count ? null : _itemsSource.ElementAt(position);
        }

        public override Java.Lang.Object GetItem(int position)
        {
            var item = GetRawItem(position);
            return item as Java.Lang.Object ?? (item == null ? null : new MvxItemWrapper(item));
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            return GetView(position, convertView, parent, ItemTemplateId);
        }

        /// <summary>The view of the item at the position in the given template; null without a template.</summary>
        protected virtual View GetView(int position, View convertView, ViewGroup parent, int templateId)
        {
            if (templateId <= 0)
            {
                MvxLog.Warning($"{GetType().Name}: no item template (id {templateId}) for item {position}");
                return null;
            }

            var item = GetRawItem(position);
            if (convertView != null && _itemViews.TryGetValue(convertView, out var reused) && reused.TemplateId == templateId)
            {
                reused.Bind(item);
                return convertView;
            }

            var bindingContext = new MvxAndroidBindingContext(parent?.Context ?? Context, null);
            var view = bindingContext.BindingInflate(templateId, parent, false);
            var itemView = new ItemView(templateId, bindingContext, view);
            itemView.Bind(item);
            _itemViews.AddOrUpdate(view, itemView);
            return view;
        }

        /// <summary>Called on the UI thread after the items source was replaced or changed.</summary>
        protected virtual void OnItemsSourceChanged(NotifyCollectionChangedEventArgs e)
        {
            NotifyDataSetChanged();
        }

        private void OnItemsSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            MvxMainThread.Run(() => OnItemsSourceChanged(e));
        }

        private sealed class ItemView
        {
            private readonly MvxAndroidBindingContext _bindingContext;
            private readonly View _view;

            public ItemView(int templateId, MvxAndroidBindingContext bindingContext, View view)
            {
                TemplateId = templateId;
                _bindingContext = bindingContext;
                _view = view;
            }

            public int TemplateId { get; }

            public void Bind(object item)
            {
                _bindingContext.DataContext = item;
                if (_bindingContext.BoundViewCount == 0 && _view is TextView textView)
                {
                    textView.Text = item?.ToString() ?? string.Empty;
                }
            }
        }

        /// <summary>An item that is no Java object, as GetItem hands it out.</summary>
        private sealed class MvxItemWrapper : Java.Lang.Object
        {
            public MvxItemWrapper(object item)
            {
                Item = item;
            }

            public object Item { get; }

            public override string ToString()
            {
                return Item.ToString();
            }
        }
    }
}
