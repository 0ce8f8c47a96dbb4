/*
 * Asks the server whether a user's subscription is valid and returns the server's verdict as a
 * ValidationResultDto. The request is sent only after the API client is initialized and the device
 * reports internet access. Being offline, getting a non-success status or hitting any exception
 * all yield null, so a null result does not say which of these happened.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Garrefen.Dto.Validation;
using Garrefen.Mobile.Helpers;
using Garrefen.Mobile.Services.Base;
using Newtonsoft.Json;
using Xamarin.Essentials;

namespace Garrefen.Mobile.Services
{
    public class SubscriptionService : ApiServiceBase
    {
        private readonly JsonSerializer _serializer = new JsonSerializer();
        /// <summary>
        /// Built again on each access, so a change to Settings.BaseApiEndpoint applies to the next
        /// call.
        /// </summary>
        private string BaseUri => $"{Settings.BaseApiEndpoint}/subscriptions";

        /// <summary>
        /// Check if subscription is valid
        /// </summary>
        /// <param name="userid"></param>
        /// <returns></returns>
        public async Task<ValidationResultDto> ValidateUserSubscriptionAsync(int userid)
        {
            ValidationResultDto resultDto = null;
            try
            {
                // Runs on every call, before ApiClient is used.
                await InitializeApiServiceAsync();
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    // For user 42 this gives {endpoint}/subscriptions/42/check.
                    var checkUri = $"{BaseUri}/{userid}/check";
                    using (var response = await ApiClient.GetAsync(checkUri))
                    {
                        if (response.IsSuccessStatusCode)
                        {
                            // The body is deserialized straight from the response stream instead
                            // of being read into a string first, and the three readers are
                            // disposed in reverse order.
                            using (var stream = await response.Content.ReadAsStreamAsync())
                            using (var reader = new StreamReader(stream))
                            using (var jsonReader = new JsonTextReader(reader))
                            {
                                resultDto = _serializer.Deserialize<ValidationResultDto>(jsonReader);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }

            return resultDto;
        }
    }
}
