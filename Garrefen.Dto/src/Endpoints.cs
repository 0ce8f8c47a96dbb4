/*
 * Maps regions to API and resource base addresses, and region names to hosts. Each dictionary keys
 * a base address or region name to the two-letter country codes it serves. Production and
 * developer addresses are kept in separate tables, and each Default constant is the entry listed
 * for RU. GetHostToRedirectApiToRegion compares a current region name with an availability region.
 * When they differ, it returns the availability region's host from AzureRegionHosts and reports
 * failures through a callback instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Garrefen.Dto
{
    public class Endpoints
    {
        public const string WebSiteUrl = "https://site.example";
        public const string MailToSupportUrl = "mailto:support@site.example";
        //api
        public const string DefaultApiEndpoint = "https://api.example/api";
        /// <summary>
        /// Keyed by address, not by country, so finding the address for a country means scanning
        /// the values. For example, AU and NZ both lead to the first key.
        /// </summary>
        public static readonly Dictionary<string, string[]> ApiEndpoints = new Dictionary<string, string[]>()
        {
            {"https://api-au.example/api", new[]{"AU","NZ"} },
            {DefaultApiEndpoint, new[]{"RU"} },
            {"https://api-cus.example/api", new[]{"CA","US"} }
        };
        /// <summary>
        /// Developer counterpart of ApiEndpoints with the same country groups. Its RU key is a
        /// literal, not DefaultApiEndpoint.
        /// </summary>
        public static readonly Dictionary<string, string[]> ApiDeveloperEndpoints = new Dictionary<string, string[]>()
        {
            {"https://api-dev-au.example/api", new[]{"AU","NZ"} },
            {"https://api-dev-weu.example/api", new[]{"RU"} },
            {"https://api-dev-cus.example/api", new[]{"CA","US"} }
        };
        //resources
        public const string DefaultResourcesAddress = "https://api.example";
        /// <summary>
        /// Same country groups as ApiEndpoints, but the keys are base addresses without the api
        /// path segment.
        /// </summary>
        public static readonly Dictionary<string, string[]> ResourcesAddresses = new Dictionary<string, string[]>()
        {
            {"https://api-au.example", new[]{"AU","NZ"} },
            {DefaultResourcesAddress, new[]{"RU"} },
            {"https://api-cus.example", new[]{"CA","US"} }
        };
        public static readonly Dictionary<string, string[]> ResourcesDeveloperAddresses = new Dictionary<string, string[]>()
        {
            {"https://api-dev-au.example", new[]{"AU","NZ"} },
            {"https://api-dev-weu.example", new[]{"RU"} },
            {"https://api-dev-cus.example", new[]{"CA","US"} }
        };
        public const string DefaultAzureRegionName = "West Europe";
        /// <summary>
        /// Links region names to country codes. Together with AzureRegionHosts, this lets a country
        /// be turned into a region name and then into a host.
        /// </summary>
        public static readonly Dictionary<string, string[]> AzureRegionNames = new Dictionary<string, string[]>()
        {
            {"Australia East", new[]{"AU","NZ"} },
            {DefaultAzureRegionName, new[]{"RU"} },
            {"Central US", new[]{"CA","US"} }
        };
        /// <summary>
        /// Keys are the region names that GetHostToRedirectApiToRegion matches case-insensitively.
        /// A name absent here gives a null host.
        /// </summary>
        public static readonly Dictionary<string, string> AzureRegionHosts = new Dictionary<string, string>()
        {
            { "Australia East", "api-au.example" },
            {DefaultAzureRegionName, "api.example" },
            { "Central US", "api-cus.example" }
        };

        public static string GetHostToRedirectApiToRegion(string currentRegionName, string availabilityRegion, Action<Exception, string> errorAction)
        {
            // Stays null unless the regions differ and the availability region is found, so null
            // means either no redirect or a failed lookup.
            string updatedHost = null;
            try
            {
                // A blank name on either side, or names equal ignoring case, returns null without
                // calling errorAction. For example, "West Europe" against "west europe" returns
                // null silently.
                if (!string.IsNullOrWhiteSpace(availabilityRegion) && !string.IsNullOrWhiteSpace(currentRegionName)
                    && !availabilityRegion.Equals(currentRegionName, StringComparison.InvariantCultureIgnoreCase))
                {
                    // FirstOrDefault over the dictionary yields a default pair when no key
                    // matches, and that pair's Value is null. For example, "central us" matches
                    // the "Central US" key, while an unknown name gives null.
                    updatedHost = AzureRegionHosts.FirstOrDefault(x => x.Key.Equals(availabilityRegion, StringComparison.InvariantCultureIgnoreCase)).Value;
                    // Only the unknown-region case produces a message, and the exception argument
                    // is null.
                    if (updatedHost == null && errorAction != null)
                    {
                        errorAction.Invoke(null, $"Failed to {nameof(GetHostToRedirectApiToRegion)} for Region '{currentRegionName}' with AvailabilityRegion '{availabilityRegion}'.");
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one thrown by errorAction while reporting the message,
                // is passed back with a null message. With no errorAction it is dropped.
                if (errorAction != null)
                {
                    errorAction.Invoke(ex, null);
                }
            }
            return updatedHost;
        }

        //podcast constants
        public const int BackgroundSound1PodcastId = 83;
        public const int BackgroundSound2PodcastId = 86;
        public const int BackgroundSound3PodcastId = 90;
        public const int BackgroundSound4PodcastId = 88;
        public const int BackgroundSound5PodcastId = 85;
    }
}
