// Stands in for Android.Widget.CompoundButton, CheckBox, Switch, RadioButton and RadioGroup of Mono.Android: a click toggles Checked first, as on Android.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public abstract partial class CompoundButton : Button
    {
        private bool isChecked;

        protected CompoundButton(Context context)
            : base(context)
        {
        }

        protected CompoundButton(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        protected CompoundButton(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Raised when Checked changes.
        /// </summary>
        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public virtual bool Checked
        {
            get { return isChecked; }
            set
            {
                if (isChecked == value)
                {
                    return;
                }
                isChecked = value;
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
                CheckedByWidget?.Invoke(this, value);
            }
        }

        /// <summary>
        /// The containing RadioGroup's own listener.
        /// </summary>
        internal Action<CompoundButton, bool> CheckedByWidget { get; set; }

        public virtual void Toggle()
        {
            Checked = !Checked;
        }

        public override bool PerformClick()
        {
            Toggle();
            return base.PerformClick();
        }

        public partial class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked)
            {
                IsChecked = isChecked;
            }

            public bool IsChecked { get; }
        }
    }

    public partial class CheckBox : CompoundButton
    {
        public CheckBox(Context context)
            : base(context)
        {
        }

        public CheckBox(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        protected CheckBox(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }
    }

    public partial class Switch : CompoundButton
    {
        public Switch(Context context)
            : base(context)
        {
        }

        public Switch(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }
    }

    public partial class RadioButton : CompoundButton
    {
        public RadioButton(Context context)
            : base(context)
        {
        }

        public RadioButton(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        /// <summary>
        /// A tap checks it; only the group unchecks it.
        /// </summary>
        public override void Toggle()
        {
            if (!Checked)
            {
                base.Toggle();
            }
        }
    }

    /// <summary>
    /// Keeps one of its RadioButton children checked.
    /// </summary>
    public partial class RadioGroup : LinearLayout
    {
        private bool protectFromCheckedChange;

        public RadioGroup(Context context)
            : base(context)
        {
            Orientation = Orientation.Vertical;
        }

        public RadioGroup(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            Orientation = Orientation.Vertical;
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public int CheckedRadioButtonId { get; private set; } = NoId;

        public void Check(int id)
        {
            if (id != NoId && id == CheckedRadioButtonId)
            {
                return;
            }
            if (CheckedRadioButtonId != NoId)
            {
                SetCheckedState(CheckedRadioButtonId, false);
            }
            if (id != NoId)
            {
                SetCheckedState(id, true);
            }
            SetCheckedId(id);
        }

        public override void OnViewAdded(View child)
        {
            base.OnViewAdded(child);
            if (child is RadioButton button)
            {
                if (button.Id == NoId)
                {
                    button.Id = GenerateViewId();
                }
                if (button.Checked)
                {
                    protectFromCheckedChange = true;
                    if (CheckedRadioButtonId != NoId)
                    {
                        SetCheckedState(CheckedRadioButtonId, false);
                    }
                    protectFromCheckedChange = false;
                    SetCheckedId(button.Id);
                }
                button.CheckedByWidget = OnChildChecked;
            }
        }

        public override void OnViewRemoved(View child)
        {
            if (child is RadioButton button)
            {
                button.CheckedByWidget = null;
            }
            base.OnViewRemoved(child);
        }

        private void OnChildChecked(CompoundButton button, bool isChecked)
        {
            if (protectFromCheckedChange)
            {
                return;
            }
            protectFromCheckedChange = true;
            if (CheckedRadioButtonId != NoId)
            {
                SetCheckedState(CheckedRadioButtonId, false);
            }
            protectFromCheckedChange = false;
            SetCheckedId(button.Id);
        }

        private void SetCheckedState(int id, bool isChecked)
        {
            if (FindViewById(id) is RadioButton button)
            {
                var protect = protectFromCheckedChange;
                protectFromCheckedChange = true;
                // Because of this guard, OnChildChecked does not run, so Check raises the group's
                // CheckedChange once per call. On Android, check() also lets each child's change
                // reach the group's listener, so one check() can raise onCheckedChanged more than
                // once.
                button.Checked = isChecked;
                protectFromCheckedChange = protect;
            }
        }

        private void SetCheckedId(int id)
        {
            CheckedRadioButtonId = id;
            CheckedChange?.Invoke(this, new CheckedChangeEventArgs(id));
        }

        public partial class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(int checkedId)
            {
                CheckedId = checkedId;
            }

            public int CheckedId { get; }
        }
    }
}
