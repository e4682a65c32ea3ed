// Stands in for MvvmCross's Android spinner target bindings (ItemsSource, two-way SelectedItem; no type the app names).
using System;
using System.Collections;
using Android.Database;
using Android.Widget;
using MvvmCross.Binding;
using MvvmCross.Platforms.Android.Binding.Views;

namespace MvvmCross.Platforms.Android.Binding.Target
{
    /// <summary>
    /// The items go to the spinner's IMvxAdapter; a spinner without one gets an MvxAdapter with
    /// Android's simple spinner item layouts. The adapter's items are cleared when the binding ends.
    /// </summary>
    internal sealed class MvxSpinnerItemsSourceTargetBinding : MvxAndroidTargetBinding
    {
        public MvxSpinnerItemsSourceTargetBinding(AbsSpinner target)
            : base(target)
        {
        }

        public override Type TargetType => typeof(IEnumerable);

        protected override void SetValueImpl(object target, object value)
        {
            var spinner = (AbsSpinner)target;
            if (spinner.Adapter is IMvxAdapter adapter)
            {
                adapter.ItemsSource = value as IEnumerable;
                return;
            }

            // A spinner without an IMvxAdapter gets an adapter made here with Android's simple
            // spinner item layouts; MvvmCross has no such fallback.
            spinner.Adapter = new MvxAdapter(spinner.Context)
            {
                ItemTemplateId = global::Android.Resource.Layout.SimpleSpinnerItem,
                DropDownItemTemplateId = global::Android.Resource.Layout.SimpleSpinnerDropDownItem,
                ItemsSource = value as IEnumerable
            };
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing && Target is AbsSpinner { Adapter: IMvxAdapter adapter })
            {
                adapter.ItemsSource = null;
            }

            base.Dispose(isDisposing);
        }
    }

    /// <summary>
    /// The item of the source is selected (found in the adapter's items by Equals); a selection on
    /// the spinner goes back to the source. An item not (yet) among the items is selected as soon
    /// as the adapter's items change and hold it; a selection made before that goes back instead.
    /// </summary>
    internal sealed class MvxSpinnerSelectedItemTargetBinding : MvxAndroidTargetBinding
    {
        private readonly Observer _observer;
        private AbsSpinner _subscribed;
        private IMvxAdapter _observedAdapter;
        private object _pending;
        private bool _hasPending;

        public MvxSpinnerSelectedItemTargetBinding(AbsSpinner target)
            : base(target)
        {
            _observer = new Observer(this);
        }

        public override Type TargetType => typeof(object);

        public override MvxBindingMode DefaultMode => MvxBindingMode.TwoWay;

        protected override void SetValueImpl(object target, object value)
        {
            // A value that is not among the items is kept and selected once the adapter reports
            // new items; MvvmCross looks the value up once and, when it is absent, only logs it
            // and leaves the selection as it is.
            _pending = value;
            _hasPending = value != null;
            ObserveAdapter((AbsSpinner)target);
            ApplyPending();
        }

        public override void SubscribeToEvents()
        {
            if (_subscribed == null && Target is AbsSpinner spinner)
            {
                _subscribed = spinner;
                spinner.ItemSelected += OnItemSelected;
            }
        }

        private void ApplyPending()
        {
            if (!_hasPending || Target is not AbsSpinner { Adapter: IMvxAdapter adapter } spinner)
            {
                return;
            }

            var position = PositionOf(adapter, _pending);
            if (position < 0)
            {
                return;
            }

            _hasPending = false;
            _pending = null;
            if (spinner.SelectedItemPosition != position)
            {
                spinner.SetSelection(position);
            }
        }

        private void ObserveAdapter(AbsSpinner spinner)
        {
            var adapter = spinner.Adapter as IMvxAdapter;
            if (adapter == _observedAdapter)
            {
                return;
            }

            _observedAdapter?.UnregisterDataSetObserver(_observer);
            _observedAdapter = adapter;
            _observedAdapter?.RegisterDataSetObserver(_observer);
        }

        private static int PositionOf(IMvxAdapter adapter, object item)
        {
            for (var position = 0; position < adapter.Count; position++)
            {
                if (Equals(adapter.GetRawItem(position), item))
                {
                    return position;
                }
            }

            return -1;
        }

        private void OnItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            if (Target is not AbsSpinner { Adapter: IMvxAdapter adapter })
            {
                return;
            }

            if (_hasPending)
            {
                if (PositionOf(adapter, _pending) >= 0)
                {
                    ApplyPending();
                    return;
                }

                _hasPending = false;
                _pending = null;
            }

            FireValueChanged(adapter.GetRawItem(e.Position));
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                if (_subscribed != null)
                {
                    _subscribed.ItemSelected -= OnItemSelected;
                    _subscribed = null;
                }

                _observedAdapter?.UnregisterDataSetObserver(_observer);
                _observedAdapter = null;
            }

            base.Dispose(isDisposing);
        }

        private sealed class Observer : DataSetObserver
        {
            private readonly MvxSpinnerSelectedItemTargetBinding _binding;

            public Observer(MvxSpinnerSelectedItemTargetBinding binding)
            {
                _binding = binding;
            }

            public override void OnChanged()
            {
                _binding.ApplyPending();
            }
        }
    }
}
