/*
 * Uploads a description of the current device for a user and reports whether the server accepted
 * it. Device data is gathered only when the device is online. Being offline, getting a non-success
 * status or hitting any exception all give false.
 */
using Garrefen.Dto.Entity;
using Garrefen.Mobile.Helpers;
using Garrefen.Mobile.Services.Base;
using Newtonsoft.Json;
using System;
using System.Text;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Garrefen.Mobile.Services
{
    public class UserDeviceInfoService : ApiServiceBase
    {
        /// <summary>
        /// Read once when the instance is constructed, unlike the property-based URLs elsewhere, so
        /// this instance does not see a later change of endpoint.
        /// </summary>
        private readonly string _baseUri = $"{Settings.BaseApiEndpoint}/users";

        /// <summary>
        /// Send user device info.
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public async Task<bool> SendUserDeviceInfoAsync(int userId)
        {
            var result = false;
            try
            {
                await InitializeApiServiceAsync();
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    //get device data
                    var dto = await DeviceHelper.GetDeviceInfoAsync();
                    // Set here so the posted body carries the same user as the URL.
                    dto.UserId = userId;

                    //send it
                    var content = new StringContent(JsonConvert.SerializeObject(dto), Encoding.UTF8, "application/json");
                    var url = $"{_baseUri}/{userId}/deviceinfo";
                    using (var response = await ApiClient.PostAsync(url, content))
                    {
                        // Only a success status turns the result true; the response body is not
                        // read.
                        if (response.IsSuccessStatusCode)
                            result = true;
                    }
                }
            }
            catch (Exception ex)
            {
            }

            return result;
        }
    }
}
