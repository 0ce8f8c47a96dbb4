// Stand-in for the phone side of Xamarin.Essentials: the sign-in browser. It requests the auth
// address without following redirects and reads the callback address the server sends it to.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class WebAuthenticatorResult
    {
        public WebAuthenticatorResult(Uri callback)
        {
            foreach (var part in (callback.Query.TrimStart('?') + "&" + callback.Fragment.TrimStart('#')).Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                var pair = part.Split('=', 2);
                Properties[pair[0]] = pair.Length > 1 ? pair[1] : string.Empty;
            }
        }

        public Dictionary<string, string> Properties { get; } = new Dictionary<string, string>();

        public string AccessToken => Properties.TryGetValue("access_token", out var value) ? value : null;
        public string IdToken => Properties.TryGetValue("id_token", out var value) ? value : null;

        public DateTimeOffset? ExpiresIn =>
            Properties.TryGetValue("expires_in", out var value) && long.TryParse(value, out var seconds)
                ? DateTimeOffset.UtcNow.AddSeconds(seconds)
                : (DateTimeOffset?)null;
    }

    public static class WebAuthenticator
    {
        /// <summary>
        /// Like a browser the user closes, it throws TaskCanceledException when the server does
        /// not send it back to callbackUrl.
        /// </summary>
        public static async Task<WebAuthenticatorResult> AuthenticateAsync(Uri url, Uri callbackUrl)
        {
            using (var client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }))
            using (var response = await client.GetAsync(url))
            {
                var location = response.Headers.Location;
                if (location == null || !location.IsAbsoluteUri || location.Scheme != callbackUrl.Scheme)
                {
                    throw new TaskCanceledException($"Sign-in at {url} ended with {(int)response.StatusCode} {response.StatusCode}.");
                }
                return new WebAuthenticatorResult(location);
            }
        }
    }
}
