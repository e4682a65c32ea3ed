// Stands in for MvvmCross.Binding.Bindings (IMvxBinding, IMvxUpdateableBinding, MvxFullBinding) of MvvmCross: one binding between a data context and a target.
using System;
using System.Linq;
using MvvmCross.Binding.Bindings.Source;
using MvvmCross.Binding.Bindings.Target;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Binding.Parse;
using MvvmCross.Converters;
using MvvmCross.Logging;

namespace MvvmCross.Binding.Bindings
{
    public interface IMvxBinding : IDisposable
    {
    }

    public interface IMvxUpdateableBinding : IMvxBinding
    {
        object DataContext { get; set; }
    }

    /// <summary>
    /// Made from a description: the target binding comes from the registered
    /// IMvxTargetBindingFactory, the source from the description's path, literal, Format or
    /// converter. A target or converter that cannot be found is reported as a warning and the
    /// binding does nothing.
    /// </summary>
    public class MvxFullBinding : IMvxUpdateableBinding
    {
        private readonly IMvxTargetBinding _targetBinding;
        private readonly IMvxSourceStep _sourceStep;
        private readonly MvxBindingMode _mode;
        private readonly object _fallbackValue;
        private object _dataContext;
        private bool _updating;

        public MvxFullBinding(object target, MvxBindingDescription description)
        {
            _fallbackValue = description.FallbackValue;
            _targetBinding = Mvx.IoCProvider.Resolve<IMvxTargetBindingFactory>().CreateBinding(target, description.TargetName);
            if (_targetBinding == null)
            {
                MvxLog.Warning($"Binding: {target.GetType().FullName} has no bindable property or event '{description.TargetName}'");
                return;
            }

            _sourceStep = CreateSourceStep(description.Source, _targetBinding.TargetType);
            if (_sourceStep == null)
            {
                _targetBinding.Dispose();
                _targetBinding = null;
                return;
            }

            _mode = description.Mode == MvxBindingMode.Default ? _targetBinding.DefaultMode : description.Mode;
            if (_mode == MvxBindingMode.OneWay || _mode == MvxBindingMode.TwoWay)
            {
                _sourceStep.Changed += OnSourceChanged;
            }

            if (_mode == MvxBindingMode.TwoWay || _mode == MvxBindingMode.OneWayToSource)
            {
                _targetBinding.ValueChanged += OnTargetChanged;
                _targetBinding.SubscribeToEvents();
            }
        }

        /// <summary>
        /// Setting it re-reads the source and (unless the mode is OneWayToSource) sets the target.
        /// </summary>
        public object DataContext
        {
            get => _dataContext;
            set
            {
                _dataContext = value;
                if (_sourceStep == null)
                {
                    return;
                }

                _sourceStep.DataContext = value;
                if (_mode != MvxBindingMode.OneWayToSource)
                {
                    UpdateTarget();
                }
            }
        }

        public void Dispose()
        {
            if (_sourceStep != null)
            {
                _sourceStep.Changed -= OnSourceChanged;
                _sourceStep.Dispose();
                _targetBinding.ValueChanged -= OnTargetChanged;
                _targetBinding.Dispose();
            }
        }

        private void OnSourceChanged(object sender, EventArgs e)
        {
            if (!_updating)
            {
                UpdateTarget();
            }
        }

        private void OnTargetChanged(object sender, MvxTargetChangedEventArgs e)
        {
            if (_updating)
            {
                return;
            }

            _updating = true;
            try
            {
                _sourceStep.SetValue(e.Value);
            }
            finally
            {
                _updating = false;
            }
        }

        /// <summary>
        /// A source without a value leaves the target as it is, unless a FallbackValue is given.
        /// </summary>
        private void UpdateTarget()
        {
            var value = _sourceStep.GetValue();
            if (value == MvxBindingConstant.UnsetValue)
            {
                value = _fallbackValue;
                if (value == MvxBindingConstant.UnsetValue)
                {
                    return;
                }
            }

            // Only UnsetValue is checked here; in MvvmCross a source value of
            // MvxBindingConstant.DoNothing also leaves the target as it is.
            _updating = true;
            try
            {
                // An exception from the target's SetValue reaches the caller here; MvvmCross's
                // binding catches it and logs an error.
                _targetBinding.SetValue(value);
            }
            finally
            {
                _updating = false;
            }
        }

        private static IMvxSourceStep CreateSourceStep(MvxSourceDescription description, Type targetType)
        {
            switch (description)
            {
                case MvxPathSourceDescription path:
                    return new MvxPathSourceStep(path.Path);
                case MvxLiteralSourceDescription literal:
                    return new MvxLiteralSourceStep(literal.Value);
                case MvxFunctionSourceDescription { Name: "Format" } format:
                    var arguments = format.Arguments.Select(a => CreateSourceStep(a, typeof(object))).ToArray();
                    return arguments.Contains(null) ? null : new MvxFormatSourceStep(arguments);
                case MvxFunctionSourceDescription function:
                    if (function.Arguments.Count is < 1 or > 2)
                    {
                        MvxLog.Warning($"Binding: converter {function.Name} takes a source and an optional parameter");
                        return null;
                    }

                    var converter = Mvx.IoCProvider.TryResolve<IMvxValueConverterLookup>(out var lookup) ? lookup.Find(function.Name) : null;
                    if (converter == null)
                    {
                        MvxLog.Warning($"Binding: no value converter named '{function.Name}'");
                        return null;
                    }

                    var source = CreateSourceStep(function.Arguments[0], typeof(object));
                    var parameter = function.Arguments.Count > 1 ? CreateSourceStep(function.Arguments[1], typeof(object)) : null;
                    return source == null || (function.Arguments.Count > 1 && parameter == null)
                        ? null
                        : new MvxConverterSourceStep(converter, targetType, source, parameter);
                default:
                    throw new ArgumentException($"Unknown binding source {description}", nameof(description));
            }
        }
    }
}
