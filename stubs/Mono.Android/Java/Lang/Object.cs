// Stands in for Java.Lang.Object of Mono.Android: the base of the wrapped Java objects, with the conversions the callers use.
using System;

namespace Java.Lang
{
    public partial class Object : IDisposable
    {
        public Object()
        {
        }

        /// <summary>
        /// The handle and transfer arguments are ignored and no Java peer is made, whereas in
        /// Mono.Android this constructor wraps the given JNI handle.
        /// </summary>
        protected Object(IntPtr handle, Android.Runtime.JniHandleOwnership transfer)
        {
        }

        public bool IsDisposed { get; private set; }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Only sets the flag, while Mono.Android's Dispose also releases the reference to the
            // Java peer.
            IsDisposed = true;
        }

        /// <summary>
        /// A Java array, as handed to IValueCallback.OnReceiveValue (e.g. Android.Net.Uri[]).
        /// </summary>
        public static implicit operator Object(Object[] value)
        {
            return value == null ? null : new JavaArray(value);
        }

        public static explicit operator int(Object value)
        {
            if (value is Integer integer)
            {
                return integer.IntValue();
            }
            throw new InvalidCastException($"{value?.GetType().FullName ?? "null"} cannot be cast to java.lang.Integer");
        }
    }

    /// <summary>
    /// A Java array of objects.
    /// </summary>
    public sealed partial class JavaArray : Object
    {
        public JavaArray(Object[] items)
        {
            Items = items;
        }

        public Object[] Items { get; }
    }

    public partial interface ICharSequence
    {
    }

    public sealed partial class String : Object, ICharSequence
    {
        private readonly string value;

        public String(string value)
        {
            this.value = value ?? string.Empty;
        }

        public override string ToString()
        {
            return value;
        }

        public override bool Equals(object obj)
        {
            return obj is String other && other.value == value;
        }

        public override int GetHashCode()
        {
            return value.GetHashCode();
        }
    }

    public sealed partial class Integer : Object
    {
        private readonly int value;

        public Integer(int value)
        {
            this.value = value;
        }

        public int IntValue()
        {
            return value;
        }

        public override string ToString()
        {
            return value.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        public override bool Equals(object obj)
        {
            return obj is Integer other && other.value == value;
        }

        public override int GetHashCode()
        {
            return value;
        }
    }
}
