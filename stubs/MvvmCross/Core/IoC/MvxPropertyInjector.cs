// Stands in for MvvmCross.IoC.MvxPropertyInjector of MvvmCross: fills an object's service properties from the container.
using System.Reflection;

namespace MvvmCross.IoC
{
    public class MvxPropertyInjector
    {
        /// <summary>
        /// Sets each public writable property of interface type that is still null and that the
        /// container can resolve.
        /// </summary>
        public virtual void Inject(object target)
        {
            var provider = Mvx.IoCProvider;
            foreach (var property in target.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (property.PropertyType.IsInterface && property.CanWrite && property.CanRead
                    && property.GetIndexParameters().Length == 0 && property.GetValue(target) == null
                    && provider.TryResolve(property.PropertyType, out var service))
                {
                    property.SetValue(target, service);
                }
            }
        }
    }
}
