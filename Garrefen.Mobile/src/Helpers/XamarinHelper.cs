using System;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Garrefen.Mobile.Helpers
{
    public class XamarinHelper
    {
        /// <summary>
        /// Catches every exception, so callers cannot tell whether a page actually opened.
        /// </summary>
        public static async Task OpenBrowserAsync(string uri)
        {
            try
            {
                await Browser.OpenAsync(uri, BrowserLaunchMode.SystemPreferred);
            }
            catch (Exception ex)
            {
                // An unexpected error occured. No browser may be installed on the device.
            }
        }

        /// <summary>
        /// Returns false when no app handles the scheme or the string is not a valid uri; other
        /// exceptions propagate.
        /// </summary>
        public static async Task<bool> LaunchAsync(string uri)
        {
            bool uriSchemeSupported = false;
            try
            {
                uriSchemeSupported = await Launcher.TryOpenAsync(uri);
            }
            catch (UriFormatException ex)
            {
                // An unexpected error occured. The uri format was incorrect.
            }
            return uriSchemeSupported;
        }

        /// <summary>
        /// Same contract as LaunchAsync, for an already parsed Uri.
        /// </summary>
        public static async Task<bool> LaunchAsync(Uri uri)
        {
            bool uriSchemeSupported = false;
            try
            {
                uriSchemeSupported = await Launcher.TryOpenAsync(uri);
            }
            catch (UriFormatException ex)
            {
                // An unexpected error occured. The uri format was incorrect.
            }
            return uriSchemeSupported;
        }
    }
}
