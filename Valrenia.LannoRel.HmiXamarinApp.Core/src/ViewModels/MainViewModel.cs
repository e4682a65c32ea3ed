using MvvmCross;
using Valrenia.LannoRel.HmiXamarinApp.Core.Services;
using Valrenia.LannoRel.HmiXamarinApp.Core.Utils;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels
{
    /// <summary>
    /// The main screen: the web application and the printers it finds.
    /// </summary>
    public class MainViewModel : BaseViewModel
    {
        /// <summary>
        /// Starts the printer discovery of the HMI application. A discovery already running is
        /// stopped first, so repeated calls keep one discovery running. The HMI application is made
        /// on first use, once the main view is shown, so that it watches the Bluetooth state from it.
        /// </summary>
        public void BeginDiscovery()
        {
            var discoveryManager = Mvx.IoCProvider.Resolve<IHMIApplication>().DiscoveryManager;
            if (discoveryManager == null)
            {
                return;
            }

            discoveryManager.StopDiscovery();
            discoveryManager.StartDiscovery();
            LannorelLogger.Instance.Debug("Printer discovery started");
        }
    }
}
