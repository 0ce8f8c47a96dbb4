/*
 * Keeps the app's persisted settings as static properties. Most of them read and write one
 * Xamarin.Essentials Preferences key each and return a built-in fallback when nothing is stored.
 * DetectApiEndpoint resolves a country code, asking LocationHelper when none is cached. It maps
 * that code through the Endpoints tables to API, resources and region addresses, which the Base*
 * getters then return instead of their defaults. The password goes through the helper functions,
 * which prefer SecureStorage and fall back to Preferences when it throws. Podcast playback
 * positions share one JSON-encoded preference, and ClearSettings resets account-bound values while
 * leaving endpoints, country code and device id in place.
 */
using Garrefen.Mobile.Services;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using static Garrefen.Dto.Endpoints;

namespace Garrefen.Mobile.Helpers
{
    public static class Settings
    {
        /// <summary>
        /// Fixed at false, so every getter below and DetectApiEndpoint take the production branch;
        /// flipping it changes both the default addresses and which endpoint tables are searched.
        /// </summary>
        public static bool DeveloperMode { get; } = false;

        #region Fields

        /// <summary>
        /// One preference key holds the JSON map of podcast id to playback seconds, shared by the
        /// three podcast-position methods.
        /// </summary>
        private const string _podcastsPlayerPositionsPropName = "PodcastsPlayerPositions";
        /// <summary>
        /// Developer defaults, read only when DeveloperMode is true.
        /// </summary>
        private static readonly string _developerApiEndpoint = "https://api-dev.sample.example/api";
        private static readonly string _developerResourcesAddress = "https://api-dev.sample.example";

        #endregion //Fields

        public static float BackgroundAudioVolume { get; } = 0.5f;

        public static Xamarin.Forms.Color RedColor { get; } = Xamarin.Forms.Color.FromHex("#F25511");

        /// <summary>
        /// These are rebuilt from BaseApiEndpoint on every read, so they follow whatever
        /// DetectApiEndpoint last saved instead of fixing the address when the app starts.
        /// </summary>
        public static string DefaultSetCertificateTrustUrl => $"{BaseApiEndpoint}/ping";
        public static string DefaultGeolocationEndpoint => $"{BaseApiEndpoint}/geolocation";

        /// <summary>
        /// Values are boxed objects, so readers cast to the stored type, as MeditateReminderHours
        /// does with the string "20"; a wrong cast throws at the read.
        /// </summary>
        public static readonly Hashtable DefaultValues = new Hashtable() { { "MeditateReminder", true },
                                                                           { "MeditateReminderHours", "20" },
                                                                           { "EmailOptOut", false }
        };

        private static readonly string _appCulture = "ru";
        /// <summary>
        /// The culture appears twice here: once as a plain query value, and once inside returnurl,
        /// where /, ? and = are percent-encoded (%2F, %3F, %3D) so the inner query stays part of
        /// that single parameter.
        /// </summary>
        public static string ChangePasswordUrl => "https://portal.sample.example/identity/account/login?culture=" + _appCulture + "&returnurl=%2Fidentity%2Faccount%2Fmanage%2Fchangepassword%3Fculture%3D" + _appCulture;
        public static string ForgotPasswordUrl => "https://portal.sample.example/identity/account/forgotpassword?culture=" + _appCulture;

        /// <summary>
        /// Resolves a country code and saves the matching API, resources and region addresses;
        /// force re-queries the location even when a code is already cached. Any exception is
        /// swallowed, leaving the previously saved values in place.
        /// </summary>
        public static async Task DetectApiEndpoint(bool force = false)
        {
            try
            {
                var countryCode = CountryCode;

                // A blank lookup result is not saved, yet it still replaces the local copy. So
                // with force=true and a failed lookup, CountryCode keeps its old value but the
                // check below sees a blank code and no address is updated.
                if (string.IsNullOrWhiteSpace(CountryCode) || force)
                {
                    countryCode = await LocationHelper.GetCurrentCountryCodeAsync();
                    if (!string.IsNullOrWhiteSpace(countryCode))
                    {
                        CountryCode = countryCode;
                    }
                }

                if (!string.IsNullOrWhiteSpace(countryCode))
                {
                    // Each table entry maps an address (the key) to country codes. The first entry
                    // that lists the code wins, compared ignoring case, so "de" matches "DE". A
                    // blank key means no match, and the saved endpoint is left as it was.
                    var apiEndpoint = DeveloperMode ? ApiDeveloperEndpoints.FirstOrDefault(x => x.Value.Any(y => y.Equals(countryCode, StringComparison.OrdinalIgnoreCase))).Key : ApiEndpoints.FirstOrDefault(x => x.Value.Any(y => y.Equals(countryCode, StringComparison.OrdinalIgnoreCase))).Key;
                    if (!string.IsNullOrWhiteSpace(apiEndpoint))
                    {
                        BaseApiEndpoint = apiEndpoint;
                    }

                    var resourcesAddress = DeveloperMode ? ResourcesDeveloperAddresses.FirstOrDefault(x => x.Value.Any(y => y.Equals(countryCode, StringComparison.OrdinalIgnoreCase))).Key : ResourcesAddresses.FirstOrDefault(x => x.Value.Any(y => y.Equals(countryCode, StringComparison.OrdinalIgnoreCase))).Key;
                    if (!string.IsNullOrWhiteSpace(resourcesAddress))
                    {
                        BaseResourcesUrl = resourcesAddress;
                    }

                    // The region table has no developer variant, so the same table is searched in
                    // both modes.
                    var azureRegionName = AzureRegionNames.FirstOrDefault(x => x.Value.Any(y => y.Equals(countryCode, StringComparison.OrdinalIgnoreCase))).Key;
                    if (!string.IsNullOrWhiteSpace(azureRegionName))
                    {
                        BaseAzureRegionName = azureRegionName;
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// A saved non-blank value wins; otherwise the getter returns the built-in default for the
        /// current mode. Writing null or whitespace therefore brings the default back on the next
        /// read.
        /// </summary>
        public static string BaseApiEndpoint
        {
            get
            {
                var baseApiEndpoint = DeveloperMode ? _developerApiEndpoint : "https://api.sample.example/api";
                var savedBaseApiEndpoint = Preferences.Get("BaseApiEndpoint", null);
                if (!string.IsNullOrWhiteSpace(savedBaseApiEndpoint))
                {
                    baseApiEndpoint = savedBaseApiEndpoint;
                }
                return baseApiEndpoint;
            }
            set
            {
                Preferences.Set("BaseApiEndpoint", value);
            }
        }

        /// <summary>
        /// Same saved-over-default rule as BaseApiEndpoint, with its own key and default addresses.
        /// </summary>
        public static string BaseResourcesUrl
        {
            get
            {
                var baseResourcesUrl = DeveloperMode ? _developerResourcesAddress : "https://api.sample.example";
                var savedBaseResourcesUrl = Preferences.Get("BaseResourcesUrl", null);
                if (!string.IsNullOrWhiteSpace(savedBaseResourcesUrl))
                {
                    baseResourcesUrl = savedBaseResourcesUrl;
                }
                return baseResourcesUrl;
            }
            set
            {
                Preferences.Set("BaseResourcesUrl", value);
            }
        }

        /// <summary>
        /// Falls back to DefaultAzureRegionName when nothing non-blank is saved; this fallback does
        /// not depend on DeveloperMode.
        /// </summary>
        public static string BaseAzureRegionName
        {
            get
            {
                var baseAzureRegionName = DefaultAzureRegionName;
                var saved = Preferences.Get("BaseAzureRegionName", null);
                if (!string.IsNullOrWhiteSpace(saved))
                {
                    baseAzureRegionName = saved;
                }
                return baseAzureRegionName;
            }
            set
            {
                Preferences.Set("BaseAzureRegionName", value);
            }
        }

        /// <summary>
        /// Returns a saved non-blank endpoint, or else the built-in default for the current mode.
        /// </summary>
        public static string BaseSocialAuthApiEndpoint
        {
            // DetectApiEndpoint does not write this key, so country detection leaves it on its
            // default or on the last value set here.
            get
            {
                var baseSocialAuthApiEndpoint = DeveloperMode ? _developerApiEndpoint : "https://api.sample.example/api";
                var saved = Preferences.Get("BaseSocialAuthApiEndpoint", null);
                if (!string.IsNullOrWhiteSpace(saved))
                {
                    baseSocialAuthApiEndpoint = saved;
                }
                return baseSocialAuthApiEndpoint;
            }
            set
            {
                Preferences.Set("BaseSocialAuthApiEndpoint", value);
            }
        }

        public static int CurrentDbVersion
        {
            get
            {
                // Reads 0 when never set, and ClearSettings writes 0 back.
                return Preferences.Get("CurrentDbVersion", 0);
            }
            set
            {
                Preferences.Set("CurrentDbVersion", value);
            }
        }

        public static bool IsIndividualUserAccountUsed
        {
            get => Preferences.Get("IsIndividualUserAccountUsed", false);
            set => Preferences.Set("IsIndividualUserAccountUsed", value);
        }
        public static int UserId
        {
            get => Preferences.Get("UserId", 0);
            set => Preferences.Set("UserId", value);
        }

        public static string Username
        {
            get => Preferences.Get("Username", null);
            set => Preferences.Set("Username", value);
        }
        /// <summary>
        /// Unlike the other properties, this one goes through the SecureStorage helpers, and it
        /// blocks on their tasks with GetAwaiter().GetResult(). Setting null deletes the secure
        /// entry instead of storing null.
        /// </summary>
        public static string Password
        {
            get => GetStringValueOrDefault("Password", null).GetAwaiter().GetResult();
            set
            {
                if (value == null)
                    SecureStorage.Remove("Password");
                else
                    AddOrUpdateValue("Password", value).GetAwaiter().GetResult();
            }
        }
        [Obsolete("Not used")]
        public static DateTime SubscriptionExpirationDate
        {
            get => Preferences.Get("SubscriptionExpirationDate", new DateTime());
            set => Preferences.Set("SubscriptionExpirationDate", value);
        }

        [Obsolete("Not used")]
        public static bool IsSubscriptionExpired
        {
            get
            {
                // An unset date reads as default(DateTime) and counts as not expired; otherwise
                // the subscription is expired once the stored date falls before the current UTC
                // time.
                var subscriptionExpirationDate = Preferences.Get("SubscriptionExpirationDate", new DateTime());
                var result = subscriptionExpirationDate != new DateTime() && DateTime.Compare(subscriptionExpirationDate, DateTime.UtcNow) < 0;
                return result;
            }
        }

        public static int SubscriptionGracePeriodDaysLeft
        {
            get => Preferences.Get("SubscriptionGracePeriodDaysLeft", 0);
            set => Preferences.Set("SubscriptionGracePeriodDaysLeft", value);
        }

        public static bool SubscriptionInGrace
        {
            get => Preferences.Get("SubscriptionInGrace", false);
            set => Preferences.Set("SubscriptionInGrace", value);
        }

        public static bool SubscriptionExpired
        {
            get => Preferences.Get("SubscriptionExpired", false);
            set => Preferences.Set("SubscriptionExpired", value);
        }

        public static string SubscriptionPlanProductSku
        {
            get => Preferences.Get("SubscriptionPlanProductSku", null);
            set => Preferences.Set("SubscriptionPlanProductSku", value);
        }
        
        public static string SubscriptionPlanDescription
        {
            get => Preferences.Get("SubscriptionPlanDescription", null);
            set => Preferences.Set("SubscriptionPlanDescription", value);
        }
        
        public static bool SubscriptionPlanShowOnList
        {
            get => Preferences.Get("SubscriptionPlanShowOnList", false);
            set => Preferences.Set("SubscriptionPlanShowOnList", value);
        }

        public static int SubscriptionPlanId
        {
            get => Preferences.Get("SubscriptionPlanId", 0);
            set => Preferences.Set("SubscriptionPlanId", value);
        }

        public static long SubscriptionPurchaseAmount
        {
            get => Preferences.Get("SubscriptionPurchaseAmount", 0L);
            set => Preferences.Set("SubscriptionPurchaseAmount", value);
        }

        public static string SubscriptionPurchaseCurrency
        {
            get => Preferences.Get("SubscriptionPurchaseCurrency", null);
            set => Preferences.Set("SubscriptionPurchaseCurrency", value);
        }

        public static string SubscriptionPurchaseToken
        {
            get => Preferences.Get("SubscriptionPurchaseToken", null);
            set => Preferences.Set("SubscriptionPurchaseToken", value);
        }

        public static string SubscriptionPurchaseOrderId
        {
            get => Preferences.Get("SubscriptionPurchaseOrderId", null);
            set => Preferences.Set("SubscriptionPurchaseOrderId", value);
        }

        public static string SubscriptionPurchaseProductId
        {
            get => Preferences.Get("SubscriptionPurchaseProductId", null);
            set => Preferences.Set("SubscriptionPurchaseProductId", value);
        }

        public static DateTime SubscriptionPurchaseDate
        {
            get => Preferences.Get("SubscriptionPurchaseDate", new DateTime());
            set => Preferences.Set("SubscriptionPurchaseDate", value);
        }

        public static string AccessToken
        {
            get => Preferences.Get("AccessToken", null);
            set => Preferences.Set("AccessToken", value);
        }
        public static DateTime AccessTokenExpirationDate
        {
            get => Preferences.Get("AccessTokenExpirationDate", new DateTime());
            set => Preferences.Set("AccessTokenExpirationDate", value);
        }


        public static int LastLoadedPlayerContentId
        {
            get => Preferences.Get("LastLoadedPlayerContentId", 0);
            set => Preferences.Set("LastLoadedPlayerContentId", value);
        }


        public static int LastBackgroundSoundIndex
        {
            get => Preferences.Get("LastBackgroundSoundIndex", 0);
            set => Preferences.Set("LastBackgroundSoundIndex", value);
        }

        /// <summary>
        /// A missing key, unparsable JSON or an unknown id all give TimeSpan.Zero, because position
        /// stays 0 and parse errors are swallowed.
        /// </summary>
        public static TimeSpan GetPodcastPlayerPosition(int podcastId)
        {
            double position = 0;
            
            string val = Preferences.Get(_podcastsPlayerPositionsPropName, null);
            try
            {
                var d = JsonConvert.DeserializeObject<Dictionary<int, double>>(val);
                if (d != null && d.TryGetValue(podcastId, out double secondsPosition))
                {
                    position = secondsPosition;
                }
            }
            catch (Exception) { }

            return TimeSpan.FromSeconds(position);
        }

        /// <summary>
        /// Rewrites the whole map for each call. Stored JSON that cannot be read is dropped, and
        /// the result holds only this entry. Setting id 12 to 1:35.5 stores 95.5 under "12", next
        /// to any other ids already saved.
        /// </summary>
        public static void SetPodcastPlayerPosition(int podcastId, TimeSpan value)
        {
            Dictionary<int, double> d = null;
            try
            {
                var val = Preferences.Get(_podcastsPlayerPositionsPropName, null);
                d = JsonConvert.DeserializeObject<Dictionary<int, double>>(val);
            }
            catch (Exception) { }


            try
            {
                if (d == null)
                {
                    d = new Dictionary<int, double>();
                }

                // Fractional seconds are kept as a double, so sub-second positions survive the
                // round trip.
                d[podcastId] = value.TotalSeconds;
                Preferences.Set(_podcastsPlayerPositionsPropName, JsonConvert.SerializeObject(d));
            }
            catch (Exception) { }
        }

        public static void ClearPodcastsPlayerPositions()
        {           
            // Nulling the key makes every later GetPodcastPlayerPosition return zero until a
            // position is set again.
            Preferences.Set(_podcastsPlayerPositionsPropName, null);
        }


        /// <summary>
        /// On first read a new GUID is created and persisted, so later reads return the same value;
        /// ClearSettings does not reset it.
        /// </summary>
        public static string DeviceId
        {
            get
            {
                var deviceid = Preferences.Get("DeviceId", null);
                if (string.IsNullOrWhiteSpace(deviceid))
                {
                    deviceid = Guid.NewGuid().ToString();
                    Preferences.Set("DeviceId", deviceid);
                }
                return deviceid;
            }
        }
        [Obsolete("Not used")]
        public static DateTime LastReminderTime
        {
            get => Preferences.Get("LastReminderTime", new DateTime());
            set => Preferences.Set("LastReminderTime", value);
        }

        public static DateTime LastExpiredReminderTime
        {
            get => Preferences.Get("LastExpiredReminderTime", new DateTime());
            set => Preferences.Set("LastExpiredReminderTime", value);
        }

        public static DateTime LastInGraceReminderTime
        {
            get => Preferences.Get("LastInGraceReminderTime", new DateTime());
            set => Preferences.Set("LastInGraceReminderTime", value);
        }

        public static bool MeditateReminder
        {
            get => Preferences.Get("MeditateReminder", true);
            set => Preferences.Set("MeditateReminder", value);
        }

        public static string MeditateReminderHours
        {
            // The default comes from DefaultValues, so changing that entry changes what an unset
            // value reads as. MeditateReminder above hard-codes its own default instead.
            get => Preferences.Get("MeditateReminderHours", (string)DefaultValues["MeditateReminderHours"]);
            set => Preferences.Set("MeditateReminderHours", value);
        }

        public static string MeditateReminderNotificationIds
        {
            get => Preferences.Get("MeditateReminderNotificationIds", null);
            set => Preferences.Set("MeditateReminderNotificationIds", value);
        }

        public static string CountryCode
        {
            get => Preferences.Get("CountryCode", null);
            set => Preferences.Set("CountryCode", value);
        }

        public static string ReferrerLink
        {
            get => Preferences.Get("ReferrerLink", null);
            set => Preferences.Set("ReferrerLink", value);
        }

        public static long AppInstallTimestamp
        {
            get => Preferences.Get("AppInstallTimestamp", 0L);
            set => Preferences.Set("AppInstallTimestamp", value);
        }

        public static long ReferrerClickTimestamp
        {
            get => Preferences.Get("ReferrerClickTimestamp", 0L);
            set => Preferences.Set("ReferrerClickTimestamp", value);
        }

        public static DateTime LastRefreshTimeNewPodcast
        {
            get => Preferences.Get("LastRefreshTimeNewPodcast", new DateTime());
            set => Preferences.Set("LastRefreshTimeNewPodcast", value);
        }

        public static int ListenedPodcastCount
        {
            get => Preferences.Get("ListenedPodcastCount", 0);
            set => Preferences.Set("ListenedPodcastCount", value);
        }

        public static bool IsRatingAlreadyRequested
        {
            get => Preferences.Get("IsRatingAlreadyRequested", false);
            set => Preferences.Set("IsRatingAlreadyRequested", value);
        }

        public static bool IsRatingRequestAlreadyShowed
        {
            get => Preferences.Get("IsRatingRequestAlreadyShowed", false);
            set => Preferences.Set("IsRatingRequestAlreadyShowed", value);
        }

        public static DateTime LastRatingRequestDate
        {
            get => Preferences.Get("LastRatingRequestDate", new DateTime());
            set => Preferences.Set("LastRatingRequestDate", value);
        }

        public static DateTime OnceRatingRequestDate
        {
            get => Preferences.Get("OnceRatingRequestDate", new DateTime());
            set => Preferences.Set("OnceRatingRequestDate", value);
        }

        public static bool UseUserAppTheme
        {
            get
            {
                var val = Preferences.Get("UseUserAppTheme", false);
                // Outside iOS the getter reports false whatever was stored; the setter still saves
                // the value, but only iOS reads it back.
                if (Device.RuntimePlatform != Device.iOS)
                {
                    val = false;
                }

                return val;
            }
            set => Preferences.Set("UseUserAppTheme", value);
        }
        public static bool UseDarkAppTheme
        {
            get
            {
                // Same iOS-only rule as UseUserAppTheme, so off iOS the dark flag also reads
                // false.
                var val = Preferences.Get("UseDarkAppTheme", false);
                if (Device.RuntimePlatform != Device.iOS)
                {
                    val = false;
                }

                return val;
            }
            set => Preferences.Set("UseDarkAppTheme", value);
        }

        /// <summary>
        /// Resets user, credential, database-version, subscription-plan, token, player,
        /// listening-count and rating-display state, and clears podcast positions. Values not
        /// listed here keep what is stored, including endpoints, CountryCode, DeviceId, theme
        /// flags, reminder switch and hours, referrer data, purchase details and
        /// IsRatingAlreadyRequested.
        /// </summary>
        internal static void ClearSettings()
        {
            UserId = 0;
            Username = null;
            // Goes through the Password setter, which removes the secure entry rather than writing
            // null.
            Password = null;
            CurrentDbVersion = 0;
            SubscriptionExpired = false;
            SubscriptionInGrace = false;
            SubscriptionGracePeriodDaysLeft = 0;
            SubscriptionPlanProductSku = null;
            SubscriptionPlanDescription = null;
            SubscriptionPlanShowOnList = false;
            SubscriptionPlanId = 0;
            AccessToken = null;
            AccessTokenExpirationDate = new DateTime();
            LastLoadedPlayerContentId = 0;
            LastBackgroundSoundIndex = 0;
            ListenedPodcastCount = 0;
            IsRatingRequestAlreadyShowed = false;
            LastRatingRequestDate = new DateTime();
            OnceRatingRequestDate = new DateTime();
            MeditateReminderNotificationIds = null;
            ClearPodcastsPlayerPositions();
        }

        #region HelperFunctions
        /// <summary>
        /// The SecureStorage result replaces defaultValue whatever it returns. Preferences under
        /// the same key is read only when SecureStorage throws, which matches where
        /// AddOrUpdateValue falls back.
        /// </summary>
        static async Task<string> GetStringValueOrDefault(string key, string defaultValue)
        {
            string value = defaultValue;
            try
            {
                value = await SecureStorage.GetAsync(key);
            }
            catch
            {
                value = Preferences.Get(key, defaultValue);
            }
            return value;
        }

        static async Task<int> GetIntValueOrDefault(string key, int defaultValue)
        {
            int value = defaultValue;
            try
            {
                // TryParse overwrites value, so an absent or non-numeric secure entry gives 0
                // rather than defaultValue.
                int.TryParse(await SecureStorage.GetAsync(key), out value);
            }
            catch
            {
                value = Preferences.Get(key, defaultValue);
            }
            return value;
        }

        static async Task<DateTime> GetDateTimeValueOrDefault(string key, DateTime defaultValue)
        {
            DateTime value = defaultValue;
            try
            {
                // TryParse overwrites value, so an unparsable secure entry gives DateTime.MinValue
                // rather than defaultValue.
                DateTime.TryParse(await SecureStorage.GetAsync(key), out value);
            }
            catch
            {
                value = Preferences.Get(key, defaultValue);
            }
            return value;
        }

        /// <summary>
        /// Tries SecureStorage first; if that throws, it stores the plain value in Preferences
        /// under the same key, where the Get helpers look on their own failure.
        /// </summary>
        static async Task AddOrUpdateValue(string key, string value)
        {
            try
            {
                await SecureStorage.SetAsync(key, value);
            }
            catch
            {
                Preferences.Set(key, value);
            }
        }

        static async Task AddOrUpdateValue(string key, int value)
        {
            try
            {
                // SecureStorage holds text, so the number is written as a string; the Preferences
                // fallback keeps the typed int.
                await SecureStorage.SetAsync(key, value.ToString());
            }
            catch
            {
                Preferences.Set(key, value);
            }
        }

        static async Task AddOrUpdateValue(string key, DateTime value)
        {
            try
            {
                // Written in the current culture's default format, which GetDateTimeValueOrDefault
                // parses back with TryParse under the current culture.
                await SecureStorage.SetAsync(key, value.ToString());
            }
            catch
            {
                Preferences.Set(key, value);
            }
        }
        #endregion
    }
}
