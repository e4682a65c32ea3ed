/*
 * A spinner whose items come from an MvvmCross adapter, with the list, its row template and its
 * drop-down template exposed as bindable properties that pass straight through to the adapter.
 * Constructors build or take an adapter, apply any template ids given in the layout XML, then
 * install it through the Adapter property. Replacing the adapter carries the old adapter's items
 * and templates over to the new one. SetSelection also runs the HandleItemSelected command with
 * the item at the chosen position.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using AndroidX.AppCompat.Widget;
using MvvmCross.Binding.Attributes;
using MvvmCross.Platforms.Android.Binding.Views;
using System;
using System.Collections;
using System.Windows.Input;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid.Controls
{
    public class CustomSpinner : AppCompatSpinner
    {
        /// <summary>
        /// When no adapter is supplied, the platform's simple spinner layouts are used for both the
        /// closed view and the drop-down rows; XML attributes can still override them in the next
        /// constructor.
        /// </summary>
        public CustomSpinner(Context context, IAttributeSet attrs) : this(
            context,
            attrs,
            new MvxAdapter(context)
            {
                ItemTemplateId = Android.Resource.Layout.SimpleSpinnerItem,
                DropDownItemTemplateId = Android.Resource.Layout.SimpleSpinnerDropDownItem
            }
            )
        {
        }

        public CustomSpinner(Context context, IAttributeSet attrs, IMvxAdapter adapter) : base(context, attrs)
        {

            var itemTemplateId = MvxAttributeHelpers.ReadListItemTemplateId(context, attrs);
            var dropDownItemTemplateId =
                MvxAttributeHelpers.ReadDropDownListItemTemplateId(context, attrs);
            // A template id of 0 or less means the attribute was absent, so the adapter keeps the
            // id it already had.
            if (itemTemplateId > 0)
            {
                adapter.ItemTemplateId = itemTemplateId;
            }

            if (dropDownItemTemplateId > 0)
            {
                adapter.DropDownItemTemplateId = dropDownItemTemplateId;
            }

            // Base.Adapter is still empty here, so the setter finds no old adapter and copies
            // nothing onto this one.
            this.Adapter = adapter;
        }

        protected CustomSpinner(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public new IMvxAdapter Adapter
        {
            get { return base.Adapter as IMvxAdapter; }
            set
            {
                var old = Adapter;
                if (old == value)
                {
                    return;
                }

                // Copying keeps the displayed items and templates when one adapter is swapped for
                // another; if the new value is null, nothing is copied and the old adapter is
                // still emptied below.
                if (old != null && value != null)
                {
                    value.ItemsSource = old.ItemsSource;
                    value.ItemTemplateId = old.ItemTemplateId;
                    value.DropDownItemTemplateId = old.DropDownItemTemplateId;
                }

                base.Adapter = value;

                if (old != null)
                {
                    // by setting the sourse to null we reduce the chance of a memory link crash
                    // https://stackoverflow.com/questions/3135189/native-threads-throw-dalvikwarning-when-garbage-collecting
                    // http://groups.google.com/forum/#!msg/android-developers/sCPrInYhhsE/9H1_t2dw8rYJ
                    // http://stackoverflow.com/a/1944175/373321
                    old.ItemsSource = null;
                }
            }
        }

        /// <summary>
        /// Marked so MvvmCross sets it back to null when bindings are cleared; this and the two
        /// template properties assume Adapter is not null.
        /// </summary>
        [MvxSetToNullAfterBinding] public IEnumerable ItemsSource
        {
            get { return Adapter.ItemsSource; }
            set { Adapter.ItemsSource = value; }
        }

        public int ItemTemplateId
        {
            get { return Adapter.ItemTemplateId; }
            set { Adapter.ItemTemplateId = value; }
        }

        public int DropDownItemTemplateId
        {
            get { return Adapter.DropDownItemTemplateId; }
            set { Adapter.DropDownItemTemplateId = value; }
        }

        public ICommand HandleItemSelected { get; set; }

        public override void SetSelection(int position)
        {
            base.SetSelection(position);
            HandleSelected(position);
        }

        protected virtual void HandleSelected(int position)
        {
            // GetRawItem supplies the object behind the position; the command runs only when it is
            // set, the item is not null and CanExecute returns true for that item.
            var item = Adapter.GetRawItem(position);
            if (HandleItemSelected == null || item == null || !(HandleItemSelected.CanExecute(item)))
                return;
            HandleItemSelected.Execute(item);
        }
    }
}
