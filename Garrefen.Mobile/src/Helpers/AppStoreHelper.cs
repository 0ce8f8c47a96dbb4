/*
 * Opens the platform store's subscription management page. OpenStoreSubscriptions asks
 * TryGetManageSubscriptionsUrl for a URL and a flag. It passes the URL to
 * XamarinHelper.LaunchAsync when the flag is set and to XamarinHelper.OpenBrowserAsync otherwise,
 * and does nothing when no URL is produced. The choice depends on the runtime platform, the stored
 * Settings.SubscriptionPlanProductSku, the device type and the iOS version reported by the
 * registered IPlatformHelper.
 */
using Garrefen.Mobile.Interfaces;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Garrefen.Mobile.Helpers
{
    public static class AppStoreHelper
    {
        /// <summary>
        /// Asks only for the subscription already recorded in settings, so nothing opens when no
        /// SKU is stored.
        /// </summary>
        internal static async System.Threading.Tasks.Task OpenCurrentStoreSubscription()
        {
            await OpenStoreSubscriptions(true);
        }

        internal static async System.Threading.Tasks.Task OpenStoreSubscriptions(bool getOnlyExistSubscription = false)
        {
            var (isSucceed, url, needUseLaunch) = TryGetManageSubscriptionsUrl(getOnlyExistSubscription);

            if (isSucceed)
            {
                if (needUseLaunch)
                {
                    await XamarinHelper.LaunchAsync(url);
                }
                else
                {
                    await XamarinHelper.OpenBrowserAsync(url);
                }
            }
        }

        /// <summary>
        /// Returns isSucceed false and a null URL when an existing subscription is requested but
        /// the stored SKU is blank, or when the platform is neither Android nor iOS.
        /// </summary>
        static (bool isSucceed, string url, bool needUseLaunch) TryGetManageSubscriptionsUrl(bool requestOnlyExistSubscription = false)
        {
            var isSucceed = false;
            string url = null;
            var needUseLaunch = false;
            if (!requestOnlyExistSubscription || !string.IsNullOrWhiteSpace(Settings.SubscriptionPlanProductSku))
            {
                if (Device.RuntimePlatform == Device.Android)
                {
                    if (requestOnlyExistSubscription)
                    {
                        var sku = Settings.SubscriptionPlanProductSku;
                        var packageName = AppInfo.PackageName;
                        // The stored SKU and this app's package name go in as query values so the
                        // page points at that one subscription.
                        url = $"https://play.google.com/store/account/subscriptions?sku={sku}&package={packageName}";
                    }
                    else
                    {
                        url = $"https://play.google.com/store/account/subscriptions";
                    }
                    isSucceed = true;
                }
                else if (Device.RuntimePlatform == Device.iOS)
                {
                    var platformHelper = DependencyService.Get<IPlatformHelper>();
                    // A missing platform helper counts as below version 12.0, which selects the
                    // older iTunes management address.
                    var isMoreOrEqualMinimumVersion = platformHelper?.CheckSystemVersion(12, 0) ?? false;

                    // A physical device gets the store's own URL scheme and is opened through
                    // launch; a virtual device gets the https form and is opened in the browser.
                    if (DeviceInfo.DeviceType != DeviceType.Virtual)
                    {
                        url = isMoreOrEqualMinimumVersion
                            ? $"itms-apps://apps.apple.com/account/subscriptions"
                            : $"itms-apps://buy.itunes.apple.com/WebObjects/MZFinance.woa/wa/manageSubscriptions";
                        needUseLaunch = true;
                    }
                    else
                    {
                        url = isMoreOrEqualMinimumVersion
                            ? $"https://apps.apple.com/account/subscriptions"
                            : $"https://buy.itunes.apple.com/WebObjects/MZFinance.woa/wa/manageSubscriptions";
                    }
                    isSucceed = true;
                }
            }

            return (isSucceed, url, needUseLaunch);
        }
    }
}
