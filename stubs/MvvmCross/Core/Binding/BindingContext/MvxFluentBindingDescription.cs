// Stands in for MvvmCross.Binding.BindingContext's fluent bindings (MvxFluentBindingDescriptionSet, MvxFluentBindingDescription<..>) of MvvmCross.
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using MvvmCross.Binding.Binders;
using MvvmCross.Binding.Parse;
using MvvmCross.Exceptions;

namespace MvvmCross.Binding.BindingContext
{
    /// <summary>
    /// What For/To/WithClearBindingKey gathered; Apply adds the binding to the owner's context.
    /// Without For the target type's default name (IMvxBindingNameLookup) is used.
    /// </summary>
    public abstract class MvxBaseFluentBindingDescription<TTarget> where TTarget : class
    {
        private readonly IMvxBindingContextOwner _owner;
        private readonly TTarget _target;
        private string _targetName;
        private MvxBindingDescription _source;
        private object _clearKey;

        protected MvxBaseFluentBindingDescription(IMvxBindingContextOwner owner, TTarget target)
        {
            _owner = owner;
            _target = target ?? throw new ArgumentNullException(nameof(target));
        }

        public virtual void Apply()
        {
            if (_source == null)
            {
                throw new MvxException($"The binding of {_target.GetType().Name} has no source (To(...))");
            }

            _source.TargetName = _targetName
                ?? Mvx.IoCProvider.Resolve<IMvxBindingNameLookup>().DefaultFor(_target.GetType())
                ?? throw new MvxException($"{_target.GetType().FullName} has no default binding target; name one with For(...)");
            _owner.BindingContext.AddBindings(_target, new[] { _source }, _clearKey);
        }

        protected void SetTargetName(string targetName)
        {
            _targetName = targetName;
        }

        protected void SetSourcePath(LambdaExpression sourcePath)
        {
            _source = new MvxBindingDescription { Source = new MvxPathSourceDescription(ToPath(sourcePath)) };
        }

        protected void SetSourceText(string sourceText)
        {
            _source = MvxBindingTextParser.ParseSource(sourceText);
        }

        protected void SetClearKey(object clearKey)
        {
            _clearKey = clearKey;
        }

        /// <summary>vm => vm.A.B (boxing allowed) gives "A.B"; vm => vm gives "".</summary>
        private static string ToPath(LambdaExpression expression)
        {
            var names = new List<string>();
            var node = expression.Body;
            while (true)
            {
                while (node is UnaryExpression { NodeType: ExpressionType.Convert or ExpressionType.ConvertChecked } conversion)
                {
                    node = conversion.Operand;
                }

                if (node is MemberExpression member)
                {
                    names.Insert(0, member.Member.Name);
                    node = member.Expression;
                    continue;
                }

                // Only property chains that end at the lambda's parameter form a path, so an
                // indexer such as vm => vm.Items[0], which MvvmCross's own expression parser
                // accepts, throws MvxException in this stub.
                return node is ParameterExpression
                    ? string.Join(".", names)
                    : throw new MvxException($"{expression} is not a property path");
            }
        }
    }

    public class MvxFluentBindingDescription<TTarget, TSource> : MvxBaseFluentBindingDescription<TTarget> where TTarget : class
    {
        public MvxFluentBindingDescription(IMvxBindingContextOwner owner, TTarget target) : base(owner, target)
        {
        }

        public MvxFluentBindingDescription<TTarget, TSource> For(string targetPropertyName)
        {
            SetTargetName(targetPropertyName);
            return this;
        }

        public MvxFluentBindingDescription<TTarget, TSource> To(Expression<Func<TSource, object>> sourcePropertyPath)
        {
            SetSourcePath(sourcePropertyPath);
            return this;
        }

        /// <summary>Binding text for the source: a path, Format(...), Converter(...), with options.</summary>
        public MvxFluentBindingDescription<TTarget, TSource> To(string sourceText)
        {
            SetSourceText(sourceText);
            return this;
        }

        public MvxFluentBindingDescription<TTarget, TSource> WithClearBindingKey(object clearBindingKey)
        {
            SetClearKey(clearBindingKey);
            return this;
        }
    }

    public class MvxFluentBindingDescription<TTarget> : MvxBaseFluentBindingDescription<TTarget> where TTarget : class
    {
        public MvxFluentBindingDescription(IMvxBindingContextOwner owner, TTarget target) : base(owner, target)
        {
        }

        public MvxFluentBindingDescription<TTarget> To<TSource>(Expression<Func<TSource, object>> sourcePropertyPath)
        {
            SetSourcePath(sourcePropertyPath);
            return this;
        }

        public MvxFluentBindingDescription<TTarget> WithClearBindingKey(object clearBindingKey)
        {
            SetClearKey(clearBindingKey);
            return this;
        }
    }

    /// <summary>
    /// Bind(target) gathers descriptions; Apply adds them all (each once).
    /// </summary>
    public class MvxFluentBindingDescriptionSet<TOwner, TSource> where TOwner : class, IMvxBindingContextOwner
    {
        private readonly TOwner _owner;
        private readonly List<Action> _pending = new List<Action>();

        public MvxFluentBindingDescriptionSet(TOwner owner)
        {
            _owner = owner;
        }

        public MvxFluentBindingDescription<TTarget, TSource> Bind<TTarget>(TTarget target) where TTarget : class
        {
            var description = new MvxFluentBindingDescription<TTarget, TSource>(_owner, target);
            _pending.Add(description.Apply);
            return description;
        }

        public void Apply()
        {
            var pending = _pending.ToArray();
            _pending.Clear();
            foreach (var apply in pending)
            {
                apply();
            }
        }
    }
}
