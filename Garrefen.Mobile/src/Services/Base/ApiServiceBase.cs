/*
 * Base class for services that call the app's web API. InitializeApiServiceAsync creates the
 * shared HttpClient through GetHttpClient. When online, it also asks the platform helper to set
 * certificate trust for the ping address. Subclasses then send requests through ApiClient, and
 * Dispose releases it.
 */
using Garrefen.Dto.Entity;
using Garrefen.Dto.Validation;
using Garrefen.Mobile.Helpers;
using Garrefen.Mobile.Interfaces;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Garrefen.Mobile.Services.Base
{
    public class ApiServiceBase : IDisposable
    {
        /// <summary>
        /// int.MaxValue held as a long, the largest buffer size HttpClient accepts.
        /// </summary>
        private readonly long _maxResponseContentBufferSize = int.MaxValue;
        private bool _isApiServiceInitialized;

        private string ApiPingUri => $"{Settings.BaseApiEndpoint}/ping";
        protected HttpClient ApiClient { get; private set; }

        public virtual async Task<bool> InitializeApiServiceAsync()
        {
            // Runs once per instance. The flag is set even when trust setup was skipped for lack
            // of a helper or a connection, so later calls do not retry it and the method returns
            // true.
            if (!_isApiServiceInitialized)
            {
                if (ApiClient == null)
                {
                    // The access token is read from settings only here, when the client is first
                    // created.
                    ApiClient = GetHttpClient(Settings.AccessToken);
                }

                var platformHelper = DependencyService.Get<IPlatformHelper>();

                if (platformHelper != null && IsInternetConnected())
                {
                    await platformHelper.SetCertificateTrustAsync(ApiPingUri);
                }

                _isApiServiceInitialized = true;
            }

            return _isApiServiceInitialized;
        }

        protected HttpClient GetHttpClient(string accessToken = null)
        {
            var httpClientHandler = new HttpClientHandler
            {
                AutomaticDecompression = System.Net.DecompressionMethods.GZip | System.Net.DecompressionMethods.Deflate,
            };
            var httpClient = new HttpClient(httpClientHandler)
            {
                MaxResponseContentBufferSize = _maxResponseContentBufferSize
            };

            // No Authorization header is added without a token; any non-null token, even an empty
            // one, is sent as a Bearer value.
            if (accessToken != null)
            {
                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            }

            httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            httpClient.DefaultRequestHeaders.AcceptEncoding.Add(new StringWithQualityHeaderValue("gzip"));

            return httpClient;
        }

        protected bool IsInternetConnected()
        {
            var result = false;
            // Only full internet access counts; every other NetworkAccess state gives false.
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                result = true;
            }

            return result;
        }

        public virtual void Dispose()
        {
            ApiClient?.Dispose();
        }
    }
}
