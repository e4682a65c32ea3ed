// Stands in for MvvmCross.ViewModels.IMvxAppStart / MvxAppStart<TViewModel> of MvvmCross: shows the first view model.
using System.Threading;
using System.Threading.Tasks;
using MvvmCross.Navigation;

namespace MvvmCross.ViewModels
{
    public interface IMvxAppStart
    {
        bool IsStarted { get; }

        /// <summary>Starts once; later calls do nothing.</summary>
        Task StartAsync(object hint = null);
    }

    public class MvxAppStart<TViewModel> : IMvxAppStart where TViewModel : IMvxViewModel
    {
        private readonly IMvxApplication _application;
        private readonly IMvxNavigationService _navigationService;
        private int _started;

        public MvxAppStart(IMvxApplication application, IMvxNavigationService navigationService)
        {
            _application = application;
            _navigationService = navigationService;
        }

        public bool IsStarted => Volatile.Read(ref _started) != 0;

        /// <summary>
        /// This stub ignores the hint, unlike MvvmCross, where StartAsync passes it on to the
        /// application's startup step.
        /// </summary>
        public async Task StartAsync(object hint = null)
        {
            if (Interlocked.Exchange(ref _started, 1) != 0)
            {
                return;
            }

            await _application.Startup();
            await _navigationService.Navigate<TViewModel>();
        }
    }
}
