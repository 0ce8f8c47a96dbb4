// Stand-in for the phone side of Xamarin.Essentials: network state from this machine's interfaces.
using System.Linq;
using System.Net.NetworkInformation;

namespace Xamarin.Essentials
{
    public enum NetworkAccess
    {
        Unknown = 0,
        None = 1,
        Local = 2,
        ConstrainedInternet = 3,
        Internet = 4
    }

    public static class Connectivity
    {
        static bool _offline;

        /// <summary>
        /// Internet while any interface of this machine is not down, unless the device was
        /// switched offline.
        /// </summary>
        public static NetworkAccess NetworkAccess =>
            !_offline && NetworkInterface.GetAllNetworkInterfaces().Any(i => i.OperationalStatus != OperationalStatus.Down)
                ? NetworkAccess.Internet
                : NetworkAccess.None;

        /// <summary>
        /// Airplane mode of the stand-in device, for the host and tests.
        /// </summary>
        public static void SwitchOffline(bool offline) => _offline = offline;
    }
}
