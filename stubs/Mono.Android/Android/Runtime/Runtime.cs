// Stands in for Android.Runtime of Mono.Android: the attributes, handle ownership and unhandled-exception hook the code uses.
using System;

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.Property)]
    public sealed partial class GeneratedEnumAttribute : Attribute
    {
    }

    /// <summary>
    /// The Java name of a type or member; the layout inflater also finds view classes by it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Constructor
        | AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
    public sealed partial class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    /// <summary>
    /// Ownership of a Java handle passed to a wrapper's (IntPtr, JniHandleOwnership) constructor; the host has
    /// no Java side, so the value is only carried.
    /// </summary>
    public enum JniHandleOwnership
    {
    }

    public partial class RaiseThrowableEventArgs : EventArgs
    {
        public RaiseThrowableEventArgs(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; }

        public bool Handled { get; set; }
    }

    public static partial class AndroidEnvironment
    {
        /// <summary>
        /// Raised for an exception that escaped a message of the UI thread.
        /// </summary>
        public static event EventHandler<RaiseThrowableEventArgs> UnhandledExceptionRaiser;

        internal static bool Raise(Exception exception)
        {
            var args = new RaiseThrowableEventArgs(exception);
            UnhandledExceptionRaiser?.Invoke(null, args);
            return args.Handled;
        }
    }

    public static partial class ResourceIdManager
    {
        /// <summary>
        /// Resource ids are final as generated; there is nothing to update.
        /// </summary>
        public static void UpdateIdValues()
        {
        }
    }
}
