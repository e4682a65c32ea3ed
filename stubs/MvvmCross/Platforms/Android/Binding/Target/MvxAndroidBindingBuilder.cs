// Stands in for MvvmCross.Platforms.Android.Binding.MvxAndroidBindingBuilder's registrations of MvvmCross: the Android widgets' target bindings and default target names.
using Android.Views;
using Android.Widget;
using MvvmCross.Binding;
using MvvmCross.Binding.Binders;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Binding.Views;

namespace MvvmCross.Platforms.Android.Binding.Target
{
    /// <summary>
    /// Targets registered here win over the reflection-made ones (a writable property or an event
    /// of the name, e.g. MvxRecyclerView/MvxLinearLayout ItemsSource and ItemClick, which the
    /// registry finds by reflection).
    /// </summary>
    internal static class MvxAndroidBindingBuilder
    {
        /// <summary>
        /// Only these fourteen factories are registered; MvvmCross itself registers many more
        /// Android targets, for example for SeekBar, DatePicker and TimePicker.
        /// </summary>
        public static void FillTargetFactories(IMvxTargetBindingFactoryRegistry registry)
        {
            registry.RegisterCustomBindingFactory<TextView>("Text", view => new MvxTextViewTextTargetBinding(view, MvxBindingMode.OneWay));
            registry.RegisterCustomBindingFactory<EditText>("Text", view => new MvxTextViewTextTargetBinding(view, MvxBindingMode.TwoWay));
            registry.RegisterCustomBindingFactory<CompoundButton>("Checked", view => new MvxCompoundButtonCheckedTargetBinding(view));
            registry.RegisterCustomBindingFactory<View>("Visible", view => new MvxViewVisibleTargetBinding(view, false));
            registry.RegisterCustomBindingFactory<View>("Hidden", view => new MvxViewVisibleTargetBinding(view, true));
            registry.RegisterCustomBindingFactory<View>("Visibility", view => new MvxViewVisibilityTargetBinding(view));
            registry.RegisterCustomBindingFactory<View>("Enabled", view => new MvxViewEnabledTargetBinding(view));
            registry.RegisterCustomBindingFactory<View>("Click", view => new MvxViewClickTargetBinding(view));
            registry.RegisterCustomBindingFactory<View>("LongClick", view => new MvxViewLongClickTargetBinding(view));
            registry.RegisterCustomBindingFactory<ImageView>("DrawableId", view => new MvxImageViewDrawableIdTargetBinding(view));
            registry.RegisterCustomBindingFactory<ImageView>("Bitmap", view => new MvxImageViewBitmapTargetBinding(view));
            registry.RegisterCustomBindingFactory<ProgressBar>("Progress", view => new MvxProgressBarProgressTargetBinding(view));
            // Registered for every AbsSpinner, with an adapter made on demand; in MvvmCross the
            // spinner bindings belong to MvxSpinner, which builds its own MvxAdapter from its item
            // template attributes.
            registry.RegisterCustomBindingFactory<AbsSpinner>("ItemsSource", view => new MvxSpinnerItemsSourceTargetBinding(view));
            registry.RegisterCustomBindingFactory<AbsSpinner>("SelectedItem", view => new MvxSpinnerSelectedItemTargetBinding(view));
        }

        /// <summary>The target a fluent binding without For(...) uses.</summary>
        public static void FillBindingNames(IMvxBindingNameRegistry registry)
        {
            registry.AddOrOverwrite<TextView>("Text");
            registry.AddOrOverwrite<Button>("Click");
            registry.AddOrOverwrite<CompoundButton>("Checked");
            registry.AddOrOverwrite<ImageButton>("Click");
            registry.AddOrOverwrite<ImageView>("DrawableId");
            registry.AddOrOverwrite<ProgressBar>("Progress");
            registry.AddOrOverwrite<AbsSpinner>("SelectedItem");
            registry.AddOrOverwrite<MvxRecyclerView>("ItemsSource");
            registry.AddOrOverwrite<MvxLinearLayout>("ItemsSource");
        }
    }
}
