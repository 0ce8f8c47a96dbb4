/*
 * Lists the plans from the plan service and buys one through the in-app billing plugin. A purchase
 * connects to billing and buys the plan's SKU as a subscription. It stores the result in Settings
 * as unconfirmed, then has UserManager validate it and recheck the subscription. Each path sets a
 * message, and a single alert shows it once billing has disconnected. PurchaseInProgress blocks
 * overlapping purchases and is reset in finally.
 */
using Garrefen.Mobile.Helpers;
using Garrefen.Mobile.Services;
using Plugin.InAppBilling;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Garrefen.Mobile.ViewModels
{
    /// <summary>
    /// The store's subscription plans and their purchase; the server decides whether a purchase
    /// gives a valid subscription.
    /// </summary>
    public class SubscriptionPlansViewModel : BaseViewModel
    {
        private readonly SubscriptionPlanService _subscriptionPlanService = new SubscriptionPlanService();

        public ObservableRangeCollection<SubscriptionPlanItemViewModel> SubscriptionPlansList { get; } = new ObservableRangeCollection<SubscriptionPlanItemViewModel>();

        private bool _purchaseInProgress;
        public bool PurchaseInProgress
        {
            get => _purchaseInProgress;
            set => SetProperty(ref _purchaseInProgress, value);
        }

        public ICommand LoadSubscriptionPlansCommand { get; }
        public ICommand PurchaseCommand { get; }
        public ICommand HomeCommand { get; }

        public SubscriptionPlansViewModel()
        {
            Title = "Подписка";
            LoadSubscriptionPlansCommand = new Command(async () => await ExecuteLoadSubscriptionPlansCommandAsync());
            PurchaseCommand = new Command<SubscriptionPlanItemViewModel>(async item => await ExecutePurchaseCommandAsync(item));
            HomeCommand = new Command(async () => await NavigationHelper.SwitchNavigationStackAsync(NavigationStackType.Main, true));
        }

        private async Task ExecuteLoadSubscriptionPlansCommandAsync()
        {
            try
            {
                var plans = await _subscriptionPlanService.GetItemsVmAsync();
                if (plans != null)
                {
                    // A null reply keeps the current list. Errors reach ExceptionHandler without
                    // an alert, and the list stays as it was.
                    SubscriptionPlansList.ReplaceRange(plans);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler(ex, "Не удалось загрузить подписки.", showAlert: false);
            }
        }

        private async Task ExecutePurchaseCommandAsync(SubscriptionPlanItemViewModel item)
        {
            // A null item or a purchase already running returns before billing is touched, and no
            // alert is shown.
            if (item == null || PurchaseInProgress)
            {
                return;
            }

            // Set before the first await, so a second tap, which runs its check only after this
            // one yields, sees true and returns.
            PurchaseInProgress = true;
            var billing = CrossInAppBilling.Current;
            // Each branch assigns this. The final alert falls back to a fixed text when the
            // assigned message is null or blank, for example an empty error text.
            string message;
            try
            {
                if (!await billing.ConnectAsync())
                {
                    message = UserManager.GetPurchaseErrorMessage(PurchaseError.BillingUnavailable);
                }
                else
                {
                    var purchase = await billing.PurchaseAsync(item.ProductSku, ItemType.Subscription);
                    // A null purchase from the plugin is treated as no purchase, and nothing is
                    // stored.
                    if (purchase == null)
                    {
                        message = "Покупка не совершена.";
                    }
                    else
                    {
                        // An order id without a purchase date marks a purchase the server has
                        // not confirmed yet; ValidatePurchase sets the date once it has.
                        Settings.SubscriptionPurchaseToken = purchase.PurchaseToken;
                        Settings.SubscriptionPurchaseOrderId = purchase.Id;
                        Settings.SubscriptionPurchaseProductId = purchase.ProductId;
                        Settings.SubscriptionPurchaseDate = default(DateTime);

                        await UserManager.ValidatePurchase();
                        // Only the success flag is used. If the check fails, the stored purchase
                        // stays, and the message says it will be checked later.
                        var (success, _, _) = await UserManager.CheckUserSubscriptionAsync(true);
                        message = success ? "Спасибо! Подписка оформлена." : "Покупка не подтверждена. Мы проверим её позже.";
                    }
                }
            }
            catch (InAppBillingPurchaseException purchaseEx)
            {
                // Billing errors are mapped to user text by UserManager. Any other exception gets
                // the generic message below.
                message = UserManager.GetPurchaseErrorMessage(purchaseEx.PurchaseError);
            }
            catch (Exception ex)
            {
                ExceptionHandler(ex, "An error occurred while purchase.", showAlert: false);
                message = "Покупка не совершена.";
            }
            finally
            {
                // Runs on every path, including after a failed ConnectAsync, so the connection
                // closes and the guard clears before the alert appears.
                await billing.DisconnectAsync();
                PurchaseInProgress = false;
            }

            await Application.Current.MainPage.DisplayAlert("Подписка", string.IsNullOrWhiteSpace(message) ? "Покупка не совершена." : message, "OK");
        }
    }
}
