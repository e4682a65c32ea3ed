using System.Linq;
using System.Net.NetworkInformation;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.Helpers
{
    /// <summary>
    /// Whether the device has a network connection.
    /// </summary>
    public sealed class ConnectivityHelper
    {
        private ConnectivityHelper()
        {
        }

        public static ConnectivityHelper Current { get; } = new ConnectivityHelper();

        /// <summary>
        /// True when a network interface other than the loopback one is up.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                try
                {
                    return NetworkInterface.GetAllNetworkInterfaces().Any(network =>
                        network.OperationalStatus == OperationalStatus.Up
                        && network.NetworkInterfaceType != NetworkInterfaceType.Loopback);
                }
                catch (NetworkInformationException)
                {
                    return false;
                }
            }
        }
    }
}
