// Stands in for MvvmCross's property path source step (MvvmCross.Binding.Bindings.SourceSteps): a dotted path followed through INotifyPropertyChanged objects.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using MvvmCross.Binding.ExtensionMethods;
using MvvmCross.Converters;
using MvvmCross.Logging;

namespace MvvmCross.Binding.Bindings.Source
{
    public sealed class MvxPathSourceStep : IMvxSourceStep
    {
        private readonly string _path;
        private readonly string[] _names;
        private readonly List<(INotifyPropertyChanged Source, PropertyChangedEventHandler Handler)> _listeners =
            new List<(INotifyPropertyChanged, PropertyChangedEventHandler)>();

        private object _dataContext;
        private bool _warned;

        /// <summary>"" follows the data context itself.</summary>
        public MvxPathSourceStep(string path)
        {
            _path = path;
            // Splitting on dots alone means a segment such as Items[0] is looked up as a property
            // with that literal name and is not found; MvvmCross's path parser reads such segments
            // as indexers.
            _names = string.IsNullOrEmpty(path) ? Array.Empty<string>() : path.Split('.');
        }

        public event EventHandler Changed;

        /// <summary>
        /// Every object along the path that notifies is listened to, so a change anywhere on the
        /// path is seen.
        /// </summary>
        public object DataContext
        {
            get => _dataContext;
            set
            {
                _dataContext = value;
                Listen();
            }
        }

        public object GetValue()
        {
            var current = _dataContext;
            if (current == null)
            {
                return MvxBindingConstant.UnsetValue;
            }

            foreach (var name in _names)
            {
                if (current == null)
                {
                    return MvxBindingConstant.UnsetValue;
                }

                var property = Find(current, name);
                if (property == null)
                {
                    return MvxBindingConstant.UnsetValue;
                }

                current = MvxReflection.GetValue(property, current);
            }

            return current;
        }

        /// <summary>Sets the last property of the path, converted to its type.</summary>
        public void SetValue(object value)
        {
            if (_names.Length == 0 || value == MvxBindingConstant.UnsetValue)
            {
                return;
            }

            var owner = _dataContext;
            for (var i = 0; i < _names.Length - 1 && owner != null; i++)
            {
                var step = Find(owner, _names[i]);
                owner = step == null ? null : MvxReflection.GetValue(step, owner);
            }

            var property = owner == null ? null : Find(owner, _names[^1]);
            if (property == null || !property.CanWrite)
            {
                return;
            }

            var safeValue = property.PropertyType.MakeSafeValue(value);
            if (safeValue != null && !property.PropertyType.IsInstanceOfType(safeValue))
            {
                MvxLog.Warning($"Binding path '{_path}': '{value}' does not fit {property.PropertyType.Name}");
                return;
            }

            MvxReflection.SetValue(property, owner, safeValue);
        }

        public void Dispose()
        {
            Unlisten();
            _dataContext = null;
        }

        private PropertyInfo Find(object owner, string name)
        {
            var property = MvxReflection.FindProperty(owner.GetType(), name);
            if (property == null && !_warned)
            {
                _warned = true;
                MvxLog.Warning($"Binding path '{_path}': {owner.GetType().FullName} has no property '{name}'");
            }

            return property;
        }

        private void Listen()
        {
            Unlisten();
            var current = _dataContext;
            foreach (var name in _names)
            {
                if (current == null)
                {
                    return;
                }

                if (current is INotifyPropertyChanged notifier)
                {
                    PropertyChangedEventHandler handler = (sender, e) => OnPropertyChanged(name, e.PropertyName);
                    // The handler is held strongly until Unlisten, so a notifying source keeps
                    // this step reachable until DataContext is set again or Dispose runs;
                    // MvvmCross subscribes to PropertyChanged weakly.
                    notifier.PropertyChanged += handler;
                    _listeners.Add((notifier, handler));
                }

                var property = Find(current, name);
                current = property == null ? null : MvxReflection.GetValue(property, current);
            }
        }

        private void Unlisten()
        {
            foreach (var (source, handler) in _listeners)
            {
                source.PropertyChanged -= handler;
            }

            _listeners.Clear();
        }

        /// <summary>
        /// An empty property name means "everything changed".
        /// </summary>
        private void OnPropertyChanged(string name, string changedName)
        {
            if (!string.IsNullOrEmpty(changedName) && changedName != name)
            {
                return;
            }

            Listen();
            Changed?.Invoke(this, EventArgs.Empty);
        }
    }
}
