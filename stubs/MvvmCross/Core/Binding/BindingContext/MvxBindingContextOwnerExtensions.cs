// Stands in for MvvmCross.Binding.BindingContext.MvxBindingContextOwnerExtensions of MvvmCross: fluent binding entry points on a view.
namespace MvvmCross.Binding.BindingContext
{
    public static class MvxBindingContextOwnerExtensions
    {
        public static MvxFluentBindingDescriptionSet<TOwner, TSource> CreateBindingSet<TOwner, TSource>(this TOwner owner)
            where TOwner : class, IMvxBindingContextOwner
        {
            return new MvxFluentBindingDescriptionSet<TOwner, TSource>(owner);
        }

        public static MvxFluentBindingDescription<TTarget> CreateBinding<TTarget>(this IMvxBindingContextOwner owner, TTarget target)
            where TTarget : class
        {
            return new MvxFluentBindingDescription<TTarget>(owner, target);
        }

        /// <summary>Disposes the bindings made with WithClearBindingKey(clearKey), or those of that target.</summary>
        public static void ClearBindings(this IMvxBindingContextOwner owner, object clearKey)
        {
            owner.BindingContext.ClearBindings(clearKey);
        }
    }
}
