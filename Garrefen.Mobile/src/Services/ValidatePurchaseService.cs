/*
 * Sends a purchase receipt to the server for validation and returns the server's verdict. Before
 * posting, it overwrites the receipt's kind, package name, user email, user id and transaction
 * time on the caller's own object, using values from the device and the app settings. Being
 * offline, getting a non-success status or hitting any exception all return null.
 */
using Garrefen.Dto.Validation;
using Garrefen.Mobile.Helpers;
using Garrefen.Mobile.Services.Base;
using Newtonsoft.Json;
using System;
using System.Text;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Essentials;
using System.IO;

namespace Garrefen.Mobile.Services
{
    public class ValidatePurchaseService : ApiServiceBase
    {
        /// <summary>
        /// Computed once, at construction, from the endpoint setting.
        /// </summary>
        private readonly string baseUri = $"{Settings.BaseApiEndpoint}/validatepurchase";
        private readonly JsonSerializer _serializer = new JsonSerializer();

        public async Task<ValidationResultDto> ValidatePurchaseAsync(PurchaseReceiptDto purchaseReceiptDto)
        {
            try
            {
                await InitializeApiServiceAsync();

                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    // These fields are overwritten only when online, so offline the caller's
                    // receipt is left as it was.
                    purchaseReceiptDto.Kind = DeviceHelper.GetKind();
                    purchaseReceiptDto.PackageName = AppInfo.PackageName;
                    purchaseReceiptDto.UserEmail = Settings.Username;
                    purchaseReceiptDto.UserId = Settings.UserId.ToString();
                    // The transaction time is the moment of validation in UTC, replacing any time
                    // the caller set.
                    purchaseReceiptDto.TransactionDateUtc = DateTime.UtcNow;

                    var content = new StringContent(JsonConvert.SerializeObject(purchaseReceiptDto), Encoding.UTF8, "application/json");

                    using (var response = await ApiClient.PostAsync(baseUri, content))
                    {
                        if (response.IsSuccessStatusCode)
                        {
                            using (var stream = await response.Content.ReadAsStreamAsync())
                            using (var reader = new StreamReader(stream))
                            using (var jsonReader = new JsonTextReader(reader))
                            {
                                // Returned from inside the using blocks, so the readers and the
                                // response are disposed after deserializing.
                                return _serializer.Deserialize<ValidationResultDto>(jsonReader);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }

            return null;
        }
    }
}
