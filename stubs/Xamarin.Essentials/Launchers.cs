// Stand-in for the phone side of Xamarin.Essentials: what the device would open is reported on
// the console and kept, so the host and tests can read it.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum BrowserLaunchMode
    {
        SystemPreferred = 0,
        External = 1
    }

    public static class Browser
    {
        public static List<string> OpenedUris { get; } = new List<string>();

        public static Task OpenAsync(string uri, BrowserLaunchMode launchMode)
        {
            var address = new Uri(uri).AbsoluteUri;
            OpenedUris.Add(address);
            Console.WriteLine($"[browser] {address}");
            return Task.CompletedTask;
        }
    }

    public static class Launcher
    {
        public static Task<bool> TryOpenAsync(string uri) => TryOpenAsync(new Uri(uri));

        /// <summary>
        /// Web addresses open in the browser; the device has no app for any other scheme.
        /// </summary>
        public static async Task<bool> TryOpenAsync(Uri uri)
        {
            if (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps)
            {
                return false;
            }
            await Browser.OpenAsync(uri.AbsoluteUri, BrowserLaunchMode.External);
            return true;
        }
    }

    public class ShareTextRequest
    {
        public string Title { get; set; }
        public string Subject { get; set; }
        public string Text { get; set; }
        public string Uri { get; set; }
    }

    public static class Share
    {
        public static List<ShareTextRequest> Requests { get; } = new List<ShareTextRequest>();

        public static Task RequestAsync(ShareTextRequest request)
        {
            Requests.Add(request);
            Console.WriteLine($"[share] {request.Title}: {request.Text}{request.Uri}");
            return Task.CompletedTask;
        }
    }
}
