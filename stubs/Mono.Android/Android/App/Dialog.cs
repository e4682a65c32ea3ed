// Stands in for Android.App.Dialog and AlertDialog of Mono.Android: windows over an activity that the host sees, taps and backs out of.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidHost.Ui;

namespace Android.App
{
    public partial class Dialog : Java.Lang.Object, IDialogInterface
    {
        private IDialogInterfaceOnDismissListener dismissListener;
        private IDialogInterfaceOnCancelListener cancelListener;
        private IDialogInterfaceOnKeyListener keyListener;
        private bool created;
        private bool showing;
        private bool hidden;

        public Dialog(Context context)
            : this(context, 0)
        {
        }

        public Dialog(Context context, int themeResId)
        {
            Context = context;
            ThemeResId = themeResId;
            Window = new Window(context);
            OwnerActivity = context as Activity;
        }

        public Context Context { get; }

        public Window Window { get; }

        public Activity OwnerActivity { get; set; }

        /// <summary>
        /// Shown and not hidden.
        /// </summary>
        public bool IsShowing => showing && !hidden;

        public string Title { get; private set; }

        internal int ThemeResId { get; }

        internal bool Cancelable { get; private set; } = true;

        internal bool CanceledOnTouchOutside { get; private set; } = true;

        public virtual void SetContentView(int layoutResID)
        {
            Window.SetContentView(layoutResID);
        }

        public virtual void SetContentView(View view)
        {
            Window.SetContentView(view);
        }

        public View FindViewById(int id)
        {
            return Window.FindViewById(id);
        }

        public virtual void SetTitle(string title)
        {
            Title = title;
        }

        public void SetCancelable(bool flag)
        {
            Cancelable = flag;
        }

        public void SetCanceledOnTouchOutside(bool cancel)
        {
            if (cancel)
            {
                Cancelable = true;
            }
            CanceledOnTouchOutside = cancel;
        }

        public void SetOnDismissListener(IDialogInterfaceOnDismissListener listener)
        {
            dismissListener = listener;
        }

        public void SetOnCancelListener(IDialogInterfaceOnCancelListener listener)
        {
            cancelListener = listener;
        }

        public void SetOnKeyListener(IDialogInterfaceOnKeyListener onKeyListener)
        {
            keyListener = onKeyListener;
        }

        /// <summary>
        /// A dialog needs an activity's window to show in.
        /// </summary>
        public virtual void Show()
        {
            if (showing)
            {
                hidden = false;
                return;
            }
            var owner = OwnerActivity ?? throw new WindowManagerBadTokenException("Unable to add window -- token null is not valid; is your activity running?");
            if (owner.IsDestroyed)
            {
                throw new WindowManagerBadTokenException("Unable to add window -- token " + Window.Token + " is not valid; is your activity running?");
            }
            if (!created)
            {
                created = true;
                OnCreate(null);
            }
            showing = true;
            hidden = false;
            ActivityManager.AddWindow(this);
        }

        public void Hide()
        {
            hidden = true;
        }

        public virtual void Dismiss()
        {
            if (!showing)
            {
                return;
            }
            showing = false;
            hidden = false;
            ActivityManager.RemoveWindow(this);
            // Android delivers the dismiss listener later, through a message on the dialog's
            // handler. This stub calls it at once, before Dismiss returns.
            dismissListener?.OnDismiss(this);
        }

        public virtual void Cancel()
        {
            // Android posts the cancel listener as a message to run later. This stub calls it
            // synchronously on every Cancel, still ahead of the dismiss listener.
            cancelListener?.OnCancel(this);
            Dismiss();
        }

        /// <summary>
        /// Cancels the dialog when it is cancelable.
        /// </summary>
        public virtual void OnBackPressed()
        {
            if (Cancelable)
            {
                Cancel();
            }
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        /// <summary>
        /// The back key: the key listener sees it going down and up, as on Android; unhandled, it backs out.
        /// </summary>
        internal void DispatchBack()
        {
            if (keyListener != null && keyListener.OnKey(this, Keycode.Back, new KeyEvent(KeyEventActions.Down, Keycode.Back)))
            {
                return;
            }
            if (keyListener != null && keyListener.OnKey(this, Keycode.Back, new KeyEvent(KeyEventActions.Up, Keycode.Back)))
            {
                return;
            }
            OnBackPressed();
        }

        /// <summary>
        /// Its activity went away: the window goes without the dismiss listener (Android's leaked window).
        /// </summary>
        internal void RemoveLeaked()
        {
            showing = false;
            ActivityManager.RemoveWindow(this);
        }
    }

    /// <summary>
    /// Its views: title (android:alertTitle), message (android:message), the custom view in android:custom,
    /// the items as android:text1 rows of android:select_dialog_listview, and the buttons android:button3
    /// (neutral), button2 (negative), button1 (positive) in android:buttonPanel. A tapped item or button
    /// calls its handler, then dismisses the dialog.
    /// </summary>
    public partial class AlertDialog : Dialog
    {
        private readonly Dictionary<DialogButtonType, (string Text, EventHandler<DialogClickEventArgs> Handler)> buttons =
            new Dictionary<DialogButtonType, (string, EventHandler<DialogClickEventArgs>)>();

        private string message;
        private View customView;
        private string[] items;
        private EventHandler<DialogClickEventArgs> itemsHandler;

        protected AlertDialog(Context context, int themeResId)
            : base(context, themeResId)
        {
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            var panel = new LinearLayout(Context) { Orientation = Orientation.Vertical };
            if (!string.IsNullOrEmpty(Title))
            {
                panel.AddView(new TextView(Context) { Id = Android.Resource.Id.AlertTitle, Text = Title });
            }
            if (!string.IsNullOrEmpty(message))
            {
                panel.AddView(new TextView(Context) { Id = Android.Resource.Id.Message, Text = message });
            }
            if (customView != null)
            {
                var custom = new FrameLayout(Context) { Id = Android.Resource.Id.Custom };
                (customView.Parent as ViewGroup)?.RemoveView(customView);
                custom.AddView(customView);
                panel.AddView(custom);
            }
            if (items != null)
            {
                // Android lists the items in a ListView that recycles its rows. Here every item
                // gets its own TextView inside a LinearLayout, so all rows exist at once.
                var list = new LinearLayout(Context) { Id = Android.Resource.Id.SelectDialogListview, Orientation = Orientation.Vertical };
                for (int i = 0; i < items.Length; i++)
                {
                    var which = i;
                    var row = new TextView(Context) { Id = Android.Resource.Id.Text1, Text = items[i] };
                    row.Click += (sender, e) =>
                    {
                        itemsHandler?.Invoke(this, new DialogClickEventArgs(which));
                        Dismiss();
                    };
                    list.AddView(row);
                }
                panel.AddView(list);
            }
            if (buttons.Count > 0)
            {
                var buttonPanel = new LinearLayout(Context) { Id = Android.Resource.Id.ButtonPanel };
                AddButton(buttonPanel, DialogButtonType.Neutral, Android.Resource.Id.Button3);
                AddButton(buttonPanel, DialogButtonType.Negative, Android.Resource.Id.Button2);
                AddButton(buttonPanel, DialogButtonType.Positive, Android.Resource.Id.Button1);
                panel.AddView(buttonPanel);
            }
            SetContentView(panel);
        }

        private void AddButton(LinearLayout buttonPanel, DialogButtonType which, int id)
        {
            if (!buttons.TryGetValue(which, out var button))
            {
                return;
            }
            var view = new Button(Context) { Id = id, Text = button.Text };
            view.Click += (sender, e) =>
            {
                button.Handler?.Invoke(this, new DialogClickEventArgs((int)which));
                Dismiss();
            };
            buttonPanel.AddView(view);
        }

        public partial class Builder : Java.Lang.Object
        {
            private readonly int themeResId;
            private string title;
            private string message;
            private View view;
            private string[] items;
            private EventHandler<DialogClickEventArgs> itemsHandler;
            /// <summary>
            /// Unlike Android's Builder, this one has no SetCancelable, SetOnCancelListener or
            /// SetOnKeyListener. So every dialog it creates is cancelable, and its cancel and key
            /// listeners stay null.
            /// </summary>
            private bool cancelable = true;
            private IDialogInterfaceOnDismissListener dismissListener;
            private IDialogInterfaceOnCancelListener cancelListener;
            private IDialogInterfaceOnKeyListener keyListener;
            private readonly Dictionary<DialogButtonType, (string, EventHandler<DialogClickEventArgs>)> buttons =
                new Dictionary<DialogButtonType, (string, EventHandler<DialogClickEventArgs>)>();

            public Builder(Context context)
                : this(context, 0)
            {
            }

            public Builder(Context context, int themeResId)
            {
                Context = context;
                this.themeResId = themeResId;
            }

            public Context Context { get; }

            public Builder SetTitle(string title)
            {
                this.title = title;
                return this;
            }

            public Builder SetMessage(string message)
            {
                this.message = message;
                return this;
            }

            public Builder SetView(View view)
            {
                this.view = view;
                return this;
            }

            public Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler)
            {
                this.items = items;
                itemsHandler = handler;
                return this;
            }

            /// <summary>
            /// Android's Builder also has SetNeutralButton. This one does not, so the neutral slot
            /// that AlertDialog.OnCreate looks for stays empty in dialogs built here.
            /// </summary>
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                buttons[DialogButtonType.Positive] = (text, handler);
                return this;
            }

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                buttons[DialogButtonType.Negative] = (text, handler);
                return this;
            }

            public Builder SetOnDismissListener(IDialogInterfaceOnDismissListener onDismissListener)
            {
                dismissListener = onDismissListener;
                return this;
            }

            /// <summary>
            /// The dialog takes the builder's settings as they are now.
            /// </summary>
            public AlertDialog Create()
            {
                var dialog = new AlertDialog(Context, themeResId);
                dialog.SetTitle(title);
                dialog.message = message;
                dialog.customView = view;
                dialog.items = items;
                dialog.itemsHandler = itemsHandler;
                foreach (var pair in buttons)
                {
                    dialog.buttons[pair.Key] = pair.Value;
                }
                dialog.SetCancelable(cancelable);
                if (cancelable)
                {
                    dialog.SetCanceledOnTouchOutside(true);
                }
                dialog.SetOnDismissListener(dismissListener);
                dialog.SetOnCancelListener(cancelListener);
                dialog.SetOnKeyListener(keyListener);
                return dialog;
            }

            public AlertDialog Show()
            {
                var dialog = Create();
                dialog.Show();
                return dialog;
            }
        }
    }
}
