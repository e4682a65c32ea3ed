// Stands in for MvvmCross.Mvx of MvvmCross: the static access point to the IoC container.
using MvvmCross.IoC;

namespace MvvmCross
{
    public static class Mvx
    {
        private static readonly object Gate = new object();
        private static IMvxIoCProvider _ioCProvider;

        /// <summary>
        /// The app-wide container, made on first use. A host may put a fresh one in its place.
        /// </summary>
        public static IMvxIoCProvider IoCProvider
        {
            get
            {
                lock (Gate)
                {
                    return _ioCProvider ??= new MvxIoCProvider();
                }
            }
            set
            {
                lock (Gate)
                {
                    _ioCProvider = value;
                }
            }
        }
    }
}
