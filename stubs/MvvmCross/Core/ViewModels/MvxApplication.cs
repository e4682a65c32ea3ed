// Stands in for MvvmCross.ViewModels.IMvxApplication / MvxApplication of MvvmCross: the app's shared start (services, first view model).
using System.Threading.Tasks;

namespace MvvmCross.ViewModels
{
    public interface IMvxApplication
    {
        /// <summary>Called once by the setup, after the platform's first services are registered.</summary>
        void Initialize();

        /// <summary>Awaited by the app start before it shows the first view model.</summary>
        Task Startup();
    }

    public class MvxApplication : IMvxApplication
    {
        public virtual void Initialize()
        {
        }

        public virtual Task Startup()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Registers an IMvxAppStart that navigates to TViewModel (made when first resolved, so
        /// the navigation service may be registered later).
        /// </summary>
        protected void RegisterAppStart<TViewModel>() where TViewModel : IMvxViewModel
        {
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IMvxAppStart, MvxAppStart<TViewModel>>();
        }
    }
}
