/*
 * Keeps Android widget members, MvvmCross binding, navigation and RecyclerView types, and Console
 * members referenced in code, so that the Xamarin.Android linker, which strips members it sees no
 * static use of, keeps the ones that data binding looks up by name at run time. Each Include
 * overload takes one type and subscribes to an event, reads and writes a property, or calls a
 * constructor or method. Many writes put back the value just read, for example by appending an
 * empty string. Removing an overload lets the linker drop the members it touches, which matters
 * only in linked builds.
 */
using System.ComponentModel;
using System.Windows.Input;
using Android.App;
using Android.Runtime;
using Android.Widget;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.ExtensionMethods;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.DroidX.RecyclerView.ItemTemplates;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using MvvmCross.Views;
using System.Collections.Specialized;
using Android.Views;
using Android.Content.Res;
using Android.Text.Format;
using Android.Text;
using System;
using MvvmCross.IoC;
using Android.Content;
using AndroidX.RecyclerView.Widget;
using Android.Content.PM;
using Android.Util;
using Android.Graphics;
using Java.Security;
using AndroidDebug = Android.OS.Debug;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid
{
    public class LinkerPleaseInclude
    {
        public void Include(Button button)
        {
            button.Click += (s, e) => {
                button.Text = button.Text + "";
            };
        }

        /// <summary>
        /// The handler body references both the Checked getter and setter alongside the
        /// CheckedChange event; Switch and CompoundButton below follow the same pattern.
        /// </summary>
        public void Include(CheckBox checkBox)
        {
            checkBox.CheckedChange += (sender, args) =>
            {
                checkBox.Checked = !checkBox.Checked;
            };
        }

        public void Include(Switch @switch)
        {
            @switch.CheckedChange += (sender, args) =>
            {
                @switch.Checked = !@switch.Checked;
            };
        }

        public void Include(View view)
        {
            view.Click += (s, e) => {
                view.ContentDescription = view.ContentDescription + "";
            };
        }

        /// <summary>
        /// Covers AfterTextChanged, Text and Hint. The CheckedTextView overload repeats the same
        /// members for that type.
        /// </summary>
        public void Include(TextView text)
        {
            text.AfterTextChanged += (sender, args) =>
            {
                text.Text = text.Text + "";
            };

            text.Hint = text.Hint + "";
        }

        public void Include(CheckedTextView text)
        {
            text.AfterTextChanged += (sender, args) =>
            {
                text.Text = text.Text + "";
            };

            text.Hint = text.Hint + "";
        }

        public void Include(CompoundButton cb)
        {
            cb.CheckedChange += (sender, args) =>
            {
                cb.Checked = !cb.Checked;
            };
        }

        public void Include(SeekBar sb)
        {
            sb.ProgressChanged += (sender, args) =>
            {
                sb.Progress = sb.Progress + 1;
            };
        }

        /// <summary>
        /// Calling Check with the event's CheckedId keeps both the method and that event-args
        /// property.
        /// </summary>
        public void Include(RadioGroup radioGroup)
        {
            radioGroup.CheckedChange += (sender, args) =>
            {
                radioGroup.Check(args.CheckedId);
            };
        }

        public void Include(RadioButton radioButton)
        {
            radioButton.CheckedChange += (sender, args) =>
            {
                radioButton.Checked = args.IsChecked;
            };
        }
        public void Include(RatingBar ratingBar)
        {
            ratingBar.RatingBarChange += (sender, args) =>
            {
                ratingBar.Rating = (0.0f + ratingBar.Rating);
            };
        }

        public void Include(Activity act)
        {
            act.Title = act.Title + "";
        }

        /// <summary>
        /// The string is discarded, but building it reads every property of the collection-change
        /// event args.
        /// </summary>
        public void Include(INotifyCollectionChanged changed)
        {
            changed.CollectionChanged += (s, e) =>
            {
                var text = "" + e.Action + e.NewItems + e.NewStartingIndex + e.OldItems + e.OldStartingIndex;
            };
        }

        /// <summary>
        /// Keeps CanExecuteChanged, CanExecute and Execute, with null passed as the command
        /// parameter.
        /// </summary>
        public void Include(ICommand command)
        {
            command.CanExecuteChanged += (s, e) =>
            {
                if (command.CanExecute(null))
                {
                    command.Execute(null);
                }
            };
        }

        /// <summary>
        /// Assigning to the parameter has no effect outside the method; what is kept is the
        /// constructor call. The same applies to the navigation service and template selector
        /// overloads.
        /// </summary>
        public void Include(MvxPropertyInjector injector)
        {
            injector = new MvxPropertyInjector();
        }

        public void Include(INotifyPropertyChanged changed)
        {
            changed.PropertyChanged += (sender, e) =>
            {
                var test = "" + e.PropertyName;
            };
        }

        /// <summary>
        /// Disposes both the passed context and a newly built one, which keeps the parameterless
        /// constructor and Dispose.
        /// </summary>
        public void Include(MvxTaskBasedBindingContext context)
        {
            context.Dispose();
            new MvxTaskBasedBindingContext().Dispose();
        }

        public void Include(MvxNavigationService service, IMvxViewModelLoader loader)
        {
            service = new MvxNavigationService(null, loader);
        }

        public void Include(MvxDefaultTemplateSelector injector)
        {
            injector = new MvxDefaultTemplateSelector();
        }

        /// <summary>
        /// Each handler is removed before it is added, so each holder keeps at most one
        /// subscription. This works because the non-capturing local functions give equal delegates
        /// on every call.
        /// </summary>
        private void Include(IMvxRecyclerViewHolder viewHolder)
        {
            void OnItemViewClick(object sender, EventArgs e)
            {
            }

            void OnItemViewLongClick(object sender, EventArgs e)
            {
            }

            viewHolder.Click -= OnItemViewClick;
            viewHolder.LongClick -= OnItemViewLongClick;
            viewHolder.Click += OnItemViewClick;
            viewHolder.LongClick += OnItemViewLongClick;
        }

        /// <summary>
        /// Setting ItemsSource to null keeps its setter. The empty handlers keep ItemView's Click
        /// and LongClick events and the list's Click event.
        /// </summary>
        public void Include(RecyclerView.ViewHolder vh, MvxRecyclerView list)
        {
            vh.ItemView.Click += (sender, args) =>
            {

            };

            vh.ItemView.LongClick += (sender, args) =>
            {

            };

            list.ItemsSource = null;

            list.Click += (sender, args) =>
            {

            };
        }

        public void Include(MvxRecyclerViewHolder viewHolder)
        {
            void OnItemViewClick(object sender, EventArgs e)
            {
            }

            void OnItemViewLongClick(object sender, EventArgs e)
            {
            }

            viewHolder.Click -= OnItemViewClick;
            viewHolder.LongClick -= OnItemViewLongClick;
            viewHolder.Click += OnItemViewClick;
            viewHolder.LongClick += OnItemViewLongClick;
        }

        /// <summary>
        /// Keeps Console.Write, WriteLine and the ForegroundColor getter and setter; the parameter
        /// is simply overwritten.
        /// </summary>
        public void Include(ConsoleColor color)
        {
            System.Console.Write("");
            System.Console.WriteLine("");
            color = Console.ForegroundColor;
            Console.ForegroundColor = ConsoleColor.Red;
            Console.ForegroundColor = ConsoleColor.Yellow;
            Console.ForegroundColor = ConsoleColor.Magenta;
            Console.ForegroundColor = ConsoleColor.White;
            Console.ForegroundColor = ConsoleColor.Gray;
            Console.ForegroundColor = ConsoleColor.DarkGray;
        }
    }
}
