/*
 * Looks up the device's country code by calling the geolocation endpoint stored in settings.
 * GetCurrentCountryCodeAsync simply forwards to the API variant.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace Garrefen.Mobile.Helpers
{
    public class LocationHelper
    {
        private static long _maxResponseContentBufferSize = int.MaxValue;

        public static async Task<string> GetCurrentCountryCodeAsync()
        {
            return await GetCurrentCountryCodeViaApiAsync();
        }

        /// <summary>
        /// Returns the whole response body, unparsed, as the code. Returns null on a non-success
        /// status or on any exception, including network failures, which are swallowed.
        /// </summary>
        public static async Task<string> GetCurrentCountryCodeViaApiAsync()
        {
            string countryCode = null;
            try
            {
                var httpClientHandler = new HttpClientHandler
                {
                    AutomaticDecompression = System.Net.DecompressionMethods.GZip | System.Net.DecompressionMethods.Deflate,
                };
                var httpClient = new HttpClient(httpClientHandler)
                {
                    MaxResponseContentBufferSize = _maxResponseContentBufferSize
                };

                // Requests gzip, which the handler's automatic decompression undoes before the
                // body is read.
                httpClient.DefaultRequestHeaders.AcceptEncoding.Add(new StringWithQualityHeaderValue("gzip"));

                using (var response = await httpClient.GetAsync(Settings.DefaultGeolocationEndpoint))
                {
                    if (response.IsSuccessStatusCode)
                    {
                        countryCode = await response.Content.ReadAsStringAsync();
                    }
                }
            }
            catch (Exception) { }

            return countryCode;
        }
    }
}
