// Stands in for Android.Widget.TextView, EditText, Button and CheckedTextView of Mono.Android: text as a plain property whose changes raise the text-watcher events.
using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public partial class TextView : View
    {
        private string text = string.Empty;

        public TextView(Context context)
            : base(context)
        {
        }

        public TextView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public TextView(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
        }

        public TextView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
            : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        protected TextView(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public event EventHandler<TextChangedEventArgs> BeforeTextChanged;

        public event EventHandler<TextChangedEventArgs> TextChanged;

        public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;

        /// <summary>
        /// Setting it raises BeforeTextChanged, TextChanged and AfterTextChanged, as Android's setText does.
        /// </summary>
        public virtual string Text
        {
            get { return text; }
            set
            {
                var old = text;
                var next = value ?? string.Empty;
                BeforeTextChanged?.Invoke(this, new TextChangedEventArgs(old, 0, old.Length, next.Length));
                text = next;
                OnTextReplaced(next);
                TextChanged?.Invoke(this, new TextChangedEventArgs(next, 0, old.Length, next.Length));
                // The Editable is a new copy made from the text, so changing it in a handler
                // leaves Text unchanged; on Android, afterTextChanged gets the view's own
                // Editable, and edits to it change the text.
                AfterTextChanged?.Invoke(this, new AfterTextChangedEventArgs(new Editable(next)));
            }
        }

        public string Hint { get; set; }

        public GravityFlags Gravity { get; set; } = GravityFlags.Top | GravityFlags.Start;

        public Typeface Typeface { get; private set; } = Typeface.Default;

        public int CurrentTextColor { get; private set; } = unchecked((int)0xDE000000);

        public int MaxLines { get; private set; } = int.MaxValue;

        public int Length()
        {
            return text.Length;
        }

        public void SetTextColor(Color color)
        {
            CurrentTextColor = color.ToArgb();
        }

        public void SetMaxLines(int maxLines)
        {
            MaxLines = maxLines;
        }

        public void SetSingleLine()
        {
            SetSingleLine(true);
        }

        public void SetSingleLine(bool singleLine)
        {
            MaxLines = singleLine ? 1 : int.MaxValue;
        }

        public void SetTypeface(Typeface tf, TypefaceStyle style)
        {
            Typeface = Typeface.Create(tf, style);
        }

        internal virtual void OnTextReplaced(string newText)
        {
        }
    }

    public partial class EditText : TextView
    {
        public EditText(Context context)
            : base(context)
        {
            Focusable = true;
            Clickable = true;
        }

        public EditText(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            Focusable = true;
            Clickable = true;
        }

        public EditText(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
            Focusable = true;
            Clickable = true;
        }

        public int SelectionStart { get; private set; }

        public int SelectionEnd { get; private set; }

        public void SelectAll()
        {
            SetSelection(0, Length());
        }

        public void SetSelection(int index)
        {
            SetSelection(index, index);
        }

        public void SetSelection(int start, int stop)
        {
            if (start < 0 || stop > Length() || start > stop)
            {
                // Throws System.IndexOutOfRangeException, while Mono.Android surfaces Java's
                // IndexOutOfBoundsException for an out-of-range selection.
                throw new IndexOutOfRangeException($"setSpan ({start} ... {stop}) ends beyond length {Length()}");
            }
            SelectionStart = start;
            SelectionEnd = stop;
        }

        /// <summary>
        /// New text puts the cursor at its end.
        /// </summary>
        internal override void OnTextReplaced(string newText)
        {
            // Puts the cursor at the end of the new text, whereas Android's EditText.setText
            // leaves the cursor at the start.
            SelectionStart = newText.Length;
            SelectionEnd = newText.Length;
        }
    }

    public partial class Button : TextView
    {
        public Button(Context context)
            : base(context)
        {
            Clickable = true;
        }

        public Button(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            Clickable = true;
        }

        public Button(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
            Clickable = true;
        }

        protected Button(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
            Clickable = true;
        }
    }

    public partial class CheckedTextView : TextView
    {
        public CheckedTextView(Context context)
            : base(context)
        {
        }

        public CheckedTextView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public bool Checked { get; set; }
    }
}
