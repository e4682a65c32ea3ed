// Stands in for Java.Lang.Object of Mono.Android: the base of the wrapped Java objects.
using System;

namespace Java.Lang
{
    public partial class Object : IDisposable
    {
        public bool IsDisposed { get; private set; }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            IsDisposed = true;
        }
    }
}
