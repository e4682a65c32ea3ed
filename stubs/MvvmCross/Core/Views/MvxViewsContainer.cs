// Stands in for MvvmCross.Views.MvxViewsContainer of MvvmCross: finds the view type for a view model type.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MvvmCross.Exceptions;
using MvvmCross.IoC;

namespace MvvmCross.Views
{
    public class MvxViewsContainer
    {
        private readonly Dictionary<Type, List<Type>> _viewTypes = new Dictionary<Type, List<Type>>();

        /// <summary>
        /// Collects the concrete types of the assemblies that implement IMvxView&lt;TViewModel&gt;.
        /// </summary>
        public MvxViewsContainer(IEnumerable<Assembly> viewAssemblies)
        {
            var viewTypes = viewAssemblies.Distinct()
                .SelectMany(a => a.GetTypes())
                .Where(t => t.IsClass && !t.IsAbstract && !t.ContainsGenericParameters);
            foreach (var viewType in viewTypes)
            {
                var viewInterface = viewType.GetInterfaces()
                    .FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IMvxView<>));
                if (viewInterface == null)
                {
                    continue;
                }

                var viewModelType = viewInterface.GetGenericArguments()[0];
                if (!_viewTypes.TryGetValue(viewModelType, out var views))
                {
                    _viewTypes[viewModelType] = views = new List<Type>();
                }

                views.Add(viewType);
            }
        }

        /// <summary>
        /// Every view type registered for the view model type, whatever its conditions.
        /// </summary>
        public IReadOnlyList<Type> GetViewTypes(Type viewModelType)
        {
            return _viewTypes.TryGetValue(viewModelType, out var views) ? views : Array.Empty<Type>();
        }

        /// <summary>
        /// The first view type for the view model whose MvxConditionalConventionalAttribute
        /// conditions all hold (types without such attributes always qualify).
        /// </summary>
        public Type GetViewType(Type viewModelType)
        {
            return GetViewTypes(viewModelType).FirstOrDefault(ConditionsHold)
                ?? throw new MvxException($"No view for {viewModelType.FullName} whose conditions hold");
        }

        private static bool ConditionsHold(Type viewType)
        {
            return viewType.GetCustomAttributes(typeof(MvxConditionalConventionalAttribute), true)
                .Cast<MvxConditionalConventionalAttribute>()
                .All(a => a.IsConditionSatisfied);
        }
    }
}
