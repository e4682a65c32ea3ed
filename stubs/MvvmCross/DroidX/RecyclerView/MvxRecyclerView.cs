// Stands in for MvvmCross.DroidX.RecyclerView.MvxRecyclerView of MvvmCross: a RecyclerView whose items, item layouts and item commands are bindable.
using System.Collections;
using System.Windows.Input;
using Android.Content;
using Android.Runtime;
using Android.Util;
using AndroidX.RecyclerView.Widget;
using MvvmCross.Binding.Attributes;
using MvvmCross.DroidX.RecyclerView.ItemTemplates;
using MvvmCross.Platforms.Android.Binding.Views;
using AndroidRecyclerView = AndroidX.RecyclerView.Widget.RecyclerView;

namespace MvvmCross.DroidX.RecyclerView
{
    /// <summary>
    /// Items get the layout of the layout's MvxItemTemplate attribute, unless an
    /// ItemTemplateSelector chooses per item. Without a layout manager from the layout it lays its
    /// items out in a vertical list.
    /// </summary>
    [Register("mvvmcross.droidx.MvxRecyclerView")]
    public class MvxRecyclerView : AndroidRecyclerView
    {
        private readonly MvxRecyclerAdapter _adapter;

        public MvxRecyclerView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            _adapter = new MvxRecyclerAdapter
            {
                ItemTemplateSelector = new MvxDefaultTemplateSelector(MvxAttributeHelpers.ReadListItemTemplateId(context, attrs))
            };
            SetAdapter(_adapter);
            if (GetLayoutManager() == null)
            {
                SetLayoutManager(new LinearLayoutManager(context));
            }
        }

        [MvxSetToNullAfterBinding]
        public IEnumerable ItemsSource
        {
            get => _adapter.ItemsSource;
            set => _adapter.ItemsSource = value;
        }

        public IMvxTemplateSelector ItemTemplateSelector
        {
            get => _adapter.ItemTemplateSelector;
            set => _adapter.ItemTemplateSelector = value;
        }

        /// <summary>Run with the tapped item.</summary>
        public ICommand ItemClick
        {
            get => _adapter.ItemClick;
            set => _adapter.ItemClick = value;
        }
    }
}
