// Stands in for MvvmCross's binding reflection helpers (no public MvvmCross type): properties and events found by name.
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace MvvmCross.Binding
{
    internal static class MvxReflection
    {
        /// <summary>
        /// The public instance property of that name declared nearest to the type (a property
        /// hidden with `new` in a subclass wins), or null.
        /// </summary>
        public static PropertyInfo FindProperty(Type type, string name)
        {
            for (var current = type; current != null; current = current.BaseType)
            {
                var property = current.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(p => p.Name == name && p.GetIndexParameters().Length == 0);
                if (property != null)
                {
                    return property;
                }
            }

            return null;
        }

        public static EventInfo FindEvent(Type type, string name)
        {
            return type.GetEvent(name, BindingFlags.Public | BindingFlags.Instance);
        }

        /// <summary>
        /// Subscribes to an event of any void delegate type; onRaised gets the event's second
        /// argument (its EventArgs) or null. Disposing the result unsubscribes.
        /// </summary>
        public static IDisposable Subscribe(object target, EventInfo eventInfo, Action<object> onRaised)
        {
            var parameters = eventInfo.EventHandlerType.GetMethod("Invoke").GetParameters()
                .Select(p => Expression.Parameter(p.ParameterType, p.Name))
                .ToArray();
            Expression eventArgs = parameters.Length > 1
                ? Expression.Convert(parameters[1], typeof(object))
                : Expression.Constant(null, typeof(object));
            var body = Expression.Invoke(Expression.Constant(onRaised), eventArgs);
            var handler = Expression.Lambda(eventInfo.EventHandlerType, body, parameters).Compile();
            eventInfo.AddEventHandler(target, handler);
            return new Subscription(() => eventInfo.RemoveEventHandler(target, handler));
        }

        /// <summary>The property's value; an exception of the getter comes out as it is.</summary>
        public static object GetValue(PropertyInfo property, object target)
        {
            return property.GetValue(target, BindingFlags.DoNotWrapExceptions, null, null, null);
        }

        public static void SetValue(PropertyInfo property, object target, object value)
        {
            property.SetValue(target, value, BindingFlags.DoNotWrapExceptions, null, null, null);
        }

        private sealed class Subscription : IDisposable
        {
            private Action _unsubscribe;

            public Subscription(Action unsubscribe)
            {
                _unsubscribe = unsubscribe;
            }

            public void Dispose()
            {
                _unsubscribe?.Invoke();
                _unsubscribe = null;
            }
        }
    }
}
