/*
 * Keeps the signed-in user's account and subscription state in the shared Settings store and
 * routes callers by that state. CheckUserSubscriptionAsync first sends any pending store purchase
 * for validation when online. It then asks the server for the subscription status and writes the
 * expiry, grace and plan values into Settings. It shows at most one expiry or grace reminder per
 * day. CheckSubscriptionAsync reads only the stored expiry flag, so its routing reflects the most
 * recent subscription check.
 */
using System;
using System.Net.Http;
using System.Net;
using System.Threading.Tasks;
using Garrefen.Mobile;
using Xamarin.Forms;
using Garrefen.Dto.Entity;
using Xamarin.Essentials;
using Plugin.InAppBilling;
using Garrefen.Dto.Validation;
using System.Diagnostics;
using Garrefen.Mobile.Services;

namespace Garrefen.Mobile.Helpers
{
    public class UserManager
    {
        /// <summary>
        /// Clears every stored setting synchronously and returns an already completed task.
        /// </summary>
        internal static Task LogoutAsync()
        {
            Settings.ClearSettings();
            return Task.CompletedTask;
        }        

        /// <summary>
        /// Returns true only when a positive UserId is stored and the server returns a user for it.
        /// A stored id with no matching server user clears the local settings. With no stored id,
        /// it returns false without calling the server.
        /// </summary>
        public static async Task<bool> CheckUserRegisteredAsync()
        {
            UserDto userDto = null;
            bool registered = false;
            int userId = Settings.UserId;                        
            if (userId > 0)
            {
                userDto = await DependencyService.Get<UserService>().GetItemAsync(userId, false);                
                registered = (userDto != null);
                if (userDto == null)
                {
                    await LogoutAsync();
                }
            }
            return registered;
        }

        public static async Task<(bool success, bool navigateToSubscriptionPage, bool navigateToStoreSubscription)> CheckUserSubscriptionAsync(bool showMessage)
        {
            bool success = false;
            bool navigateToSubscriptionPage = false;
            bool navigateToStoreSubscription = false;            
            int userId = Settings.UserId;
            if (userId > 0)
            {
                // Starts at 1 so that, when offline, a user still flagged in grace from an earlier
                // check matches the 1-day reminder case below.
                int gracePeriodDaysLeft = 1;
                var subscriptionExpiredMessage = $"Пока вы еще можете использовать программу в течении {Settings.SubscriptionGracePeriodDaysLeft} дней.{Environment.NewLine}Пожалуйста продлите подписку, чтобы продолжать пользоваться услугами Здесь и Сейчас.";
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    // Sends a purchase for validation only when an order id is stored but no
                    // purchase date has been recorded. A successful validation sets the date, so
                    // later checks skip this step.
                    if (Settings.SubscriptionPurchaseDate == default(DateTime) && !String.IsNullOrEmpty(Settings.SubscriptionPurchaseOrderId))
                    {
                        await ValidatePurchase();
                    }
                    // Runs after the purchase validation, so the server status can already include
                    // a purchase validated just before.
                    var resultDto = await DependencyService.Get<SubscriptionService>().ValidateUserSubscriptionAsync(userId);
                    if (resultDto != null)
                    {
                        UpdateSubscriptionPlanSettings(resultDto);
                        Settings.SubscriptionExpired = !resultDto.IsValid;                        
                        // A missing grace value counts as not in grace, and a missing day count
                        // below becomes 0.
                        Settings.SubscriptionInGrace = (resultDto.IsInGracePeriod.HasValue ? resultDto.IsInGracePeriod.Value : default(bool));
                        string message = resultDto.ValidationMessage;
                        gracePeriodDaysLeft = (resultDto.GracePeriodDaysLeft.HasValue ? resultDto.GracePeriodDaysLeft.Value : 0);
                        Settings.SubscriptionGracePeriodDaysLeft = gracePeriodDaysLeft;
                        subscriptionExpiredMessage = resultDto.ValidationMessage;
                    }
                }                
                // Reads the stored flags, so with no connection or no server result the outcome
                // comes from the last successful check.
                if (Settings.SubscriptionExpired)
                {
                    success = false;
                    // Shows the reminder at most once per calendar day: storing today's date makes
                    // the comparison false until midnight.
                    if (showMessage && (Settings.LastExpiredReminderTime < DateTime.Today))
                    {
                        Settings.LastExpiredReminderTime = DateTime.Today;
                        NotificationsHelper.ShowSubscriptionExpired();
                    }                    
                }
                else if (Settings.SubscriptionInGrace)
                {
                    success = true;     //we can still use the service during grace period
                    // Reminds only on days 7, 3 and 1 of the grace period, once per day. With 5
                    // days left there is no reminder, and with 3 days left there is one if none
                    // was shown today.
                    if ((Settings.LastInGraceReminderTime < DateTime.Today) && 
                        (gracePeriodDaysLeft == 7 || gracePeriodDaysLeft == 3 || gracePeriodDaysLeft == 1))
                    {     
                        Settings.LastInGraceReminderTime = DateTime.Today;
                        NotificationsHelper.ShowSubscriptionInGrace();
                    }                    
                }
                else
                {
                    success = true;
                    // Resetting both dates to the minimum DateTime makes the next expiry or grace
                    // check remind on its first day.
                    Settings.LastInGraceReminderTime = default(DateTime);
                    Settings.LastExpiredReminderTime = default(DateTime);
                }
            }
            return (success, navigateToSubscriptionPage, navigateToStoreSubscription);
        }
        private static void UpdateSubscriptionPlanSettings(ValidationResultDto resultDto)
        {
            // A missing plan id is stored as 0.
            Settings.SubscriptionPlanId = (resultDto.SubscriptionPlanId.HasValue ? resultDto.SubscriptionPlanId.Value : 0);
            Settings.SubscriptionPlanProductSku = resultDto.SubscriptionPlanProductSku;
            Settings.SubscriptionPlanDescription = resultDto.SubscriptionPlanDescription;
            Settings.SubscriptionPlanShowOnList = resultDto.SubscriptionPlanShowOnList;
        }

        /// <summary>
        /// Builds the receipt from the purchase values stored in Settings and sends it to the
        /// validation service. The billing connection is closed in the finally block. This happens
        /// even when the early return after a failed connect runs, because that return sits inside
        /// the try.
        /// </summary>
        public static async Task<bool> ValidatePurchase()
        {            
            if (!CrossInAppBilling.IsSupported)
                return false;

            var billing = CrossInAppBilling.Current;
            try
            {
                bool connected = await billing.ConnectAsync();
                if (!connected)
                {                    
                    return false;
                }                                
                // Set after connecting, so the store runs in testing mode whenever developer mode
                // is on.
                billing.InTestingMode = Settings.DeveloperMode;                
                var receipt = new PurchaseReceiptDto
                {
                    PurchaseToken = Settings.SubscriptionPurchaseToken,
                    Id = Settings.SubscriptionPurchaseOrderId,
                    ProductId = Settings.SubscriptionPurchaseProductId,
                    PurchaseAmount = Settings.SubscriptionPurchaseAmount,
                    PurchaseCurrency = Settings.SubscriptionPurchaseCurrency,
                };

                var validateUserSubscriptionService = new ValidatePurchaseService();
                var resultDto = await validateUserSubscriptionService.ValidatePurchaseAsync(receipt);
                if (resultDto != null && resultDto.IsValid)
                {
                    // Recording the date here stops CheckUserSubscriptionAsync from validating
                    // this purchase again.
                    Settings.SubscriptionPurchaseDate = DateTime.Today;
                    // The purchase is acknowledged to the store only after the server has accepted
                    // the receipt.
                    await billing.AcknowledgePurchaseAsync(Settings.SubscriptionPurchaseToken);                    
                }               
            }
            catch (Exception ex)
            {
                // Any exception, including a failed acknowledge, is written to the debug output
                // and not passed to the caller.
                Debug.WriteLine(ex);                
            }
            finally
            {
                await billing.DisconnectAsync();
            }
            return false;
        }
        /// <summary>
        /// Sends a fixed receipt to the validation service without connecting to billing, and
        /// ignores the result.
        /// </summary>
        public static async Task<bool> ValidatePurchaseTest()
        {            
            if (!CrossInAppBilling.IsSupported)
                return false;

            var billing = CrossInAppBilling.Current;            
            try
            {
                var receipt = new PurchaseReceiptDto
                {
                    Id = "1000000764964377",
                    Payload = "123456789",
                    ProductId = "sub_monthly.herennow.ios",
                    PurchaseToken = "<test-purchase-receipt>",
                    TransactionDateUtc = DateTime.Now,
                    PurchaseAmount = 5490000L,
                    PurchaseCurrency = "AUD",
                };

                var validateUserSubscriptionService = new ValidatePurchaseService();                
                await validateUserSubscriptionService.ValidatePurchaseAsync(receipt);
            }
            catch (InAppBillingPurchaseException purchaseEx)
            {
                // A purchase error outside the four mapped cases gives an empty message and
                // returns true at once.
                var message = GetPurchaseErrorMessage(purchaseEx.PurchaseError);
                // Purchase errors not listed in GetPurchaseErrorMessage leave the message empty.
                if (string.IsNullOrWhiteSpace(message))
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex);
            }
            finally
            {                                                
                await billing.DisconnectAsync();
            }
            return true;
        }
        /// <summary>
        /// Maps four store errors to messages for the user. Any other value returns an empty
        /// string.
        /// </summary>
        internal static string GetPurchaseErrorMessage(PurchaseError purchaseError)
        {
            var message = string.Empty;
            switch (purchaseError)
            {
                case PurchaseError.AppStoreUnavailable:
                    message = "Currently the app store seems to be unavailable. Try again later.";
                    break;
                case PurchaseError.BillingUnavailable:
                    message = "Billing seems to be unavailable, please try again later.";
                    break;
                case PurchaseError.PaymentInvalid:
                    message = "Payment seems to be invalid, please try again.";
                    break;
                case PurchaseError.PaymentNotAllowed:
                    message = "Payment does not seem to be enabled/allowed, please try again.";
                    break;
            }
            return message;
        }
        internal static async Task CheckSubscriptionAsync(AccessType accessType, Func<Task> subscribedOrFreeAsync, 
            Func<Task> premiumContentAsync, Func<Task> subscriptionExpiredAsync)
        {
            // Passes the call on to the premium check, so Paid content depends on the expiry flag
            // and all other access types run the content callback.
            await CheckPremiumSubscriptionAsync(accessType, subscribedOrFreeAsync, premiumContentAsync);
        }

        /// <summary>
        /// Ignores the access type and chooses only by the stored expiry flag. A null callback is
        /// skipped without error.
        /// </summary>
        private static async Task CheckSubscriptionWithFreeAsync(AccessType accessType, Func<Task> subscribedOrFreeAsync, Func<Task> subscriptionExpiredAsync)
        {
            if (Settings.SubscriptionExpired)            
            {
                if (subscriptionExpiredAsync != null)
                {
                    await subscriptionExpiredAsync();                    
                }
            }
            else
            {
                if (subscribedOrFreeAsync != null)
                {
                    await subscribedOrFreeAsync();
                }
            }
        }
        private static async Task CheckPremiumSubscriptionAsync(AccessType accessType, Func<Task> subscribedOrFreeAsync, Func<Task> premiumContentAsync)
        {
            // Only Paid content depends on the subscription. Expired users get
            // premiumContentAsync instead of the content handler.
            if (accessType == AccessType.Paid)
            {
                // Uses the flag as last stored by CheckUserSubscriptionAsync and does not query
                // the server again.
                if (Settings.SubscriptionExpired)
                {
                    if (premiumContentAsync != null)
                    {
                        await premiumContentAsync();
                    }
                }
                else
                {
                    if (subscribedOrFreeAsync != null)
                    {
                        await subscribedOrFreeAsync();
                    }
                }
            }
            else
            {
                if (subscribedOrFreeAsync != null)
                {
                    await subscribedOrFreeAsync();
                }
            }
        }
    }
}
