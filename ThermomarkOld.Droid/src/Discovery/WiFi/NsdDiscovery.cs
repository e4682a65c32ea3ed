/*
 * Declares a class whose only member is an empty constructor.
 */
using Valrenia.POVX.Discovery;

namespace ThermomarkOld.Droid.Discovery.WiFi
{
    public class NsdDiscovery
    {
        public NsdDiscovery()
        {
        }
    }
}
