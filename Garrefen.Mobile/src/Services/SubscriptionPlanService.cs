/*
 * Reads subscription plans from the server for the current device kind and maps them to view
 * items, with no local cache. Each read needs a connection and a successful HTTP status and
 * otherwise yields null. Responses are deserialized straight from the content stream with the
 * shared _serializer.
 */
using Garrefen.Dto.Entity;
using Garrefen.Mobile.Helpers;
using Garrefen.Mobile.ViewModels;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace Garrefen.Mobile.Services
{
    public class SubscriptionPlanService : BaseDataService<SubscriptionPlanDto, SubscriptionPlanItemViewModel>
    {
        /// <summary>
        /// Evaluated once when the service is created, unlike computed URL properties, so a later
        /// change to the endpoint setting is not seen by this instance.
        /// </summary>
        protected override string ApiUrl { get; } = $"{Settings.BaseApiEndpoint}/subscriptionplans";

        /// <summary>
        /// Requests ApiUrl/{device kind}/{id}. For example, a kind whose integer value is 2 and an
        /// id of 7 give ".../subscriptionplans/2/7". A failing status, no connection or any
        /// exception returns null.
        /// </summary>
        public override async Task<SubscriptionPlanDto> GetItemAsync(int id, bool downloadContent = false)
        {
            await InitializeAsync();

            SubscriptionPlanDto itemDto = null;

            try
            {
                await InitializeAsync(false);

                if (IsInternetConnected())
                {
                    var itemUrl = $"{ApiUrl}/{(int)DeviceHelper.GetKind()}/{id}";

                    using (var response = await ApiClient.GetAsync(itemUrl))
                    {
                        if (response.IsSuccessStatusCode)
                        {
                            // The body is deserialized directly from the response stream rather
                            // than read into a string first.
                            using (var stream = await response.Content.ReadAsStreamAsync())
                            using (var reader = new StreamReader(stream))
                            using (var json = new JsonTextReader(reader))
                            {
                                itemDto = _serializer.Deserialize<SubscriptionPlanDto>(json);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return itemDto;
        }

        /// <summary>
        /// Lists every plan for the device kind. It passes false for initializeDatabase and returns
        /// null when offline, on a failing status or on any exception.
        /// </summary>
        public override async Task<IEnumerable<SubscriptionPlanDto>> GetItemsAsync(bool forceRefresh = false)
        {
            List<SubscriptionPlanDto> subscriptionPlans = null;

            try
            {
                await InitializeAsync(false);

                if (IsInternetConnected())
                {
                    var itemsUrl = $"{ApiUrl}/{(int)DeviceHelper.GetKind()}";

                    using (var response = await ApiClient.GetAsync(itemsUrl))
                    {
                        if (response.IsSuccessStatusCode)
                        {
                            using (var stream = await response.Content.ReadAsStreamAsync())
                            using (var reader = new StreamReader(stream))
                            using (var json = new JsonTextReader(reader))
                            {
                                subscriptionPlans = _serializer.Deserialize<List<SubscriptionPlanDto>>(json);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return subscriptionPlans;
        }

        /// <summary>
        /// Projects each plan to a view item using the first thumbnail's path; a null from
        /// GetItemsAsync is passed on as null.
        /// </summary>
        public async Task<IEnumerable<SubscriptionPlanItemViewModel>> GetItemsVmAsync(bool forceRefresh = false)
        {
            await InitializeAsync();

            var itemsDtos = await GetItemsAsync(forceRefresh);

            var items = itemsDtos?.Select(x => new SubscriptionPlanItemViewModel
            {
                Id = x.Id,
                Name = x.Name,
                Description = x.Description,
                ThumbnailUri = x.Thumbnails?.FirstOrDefault()?.Path,
                Period = x.Period,
                PeriodUnit = x.PeriodUnit,
                ProductSku = x.ProductSku,
                Permanent = x.Permanent,
            }).ToList();

            return items;
        }
    }
}
