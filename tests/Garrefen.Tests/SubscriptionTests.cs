/*
 * Walks through buying and keeping a subscription: the plan list reached from the profile or from
 * the paid-content gate, purchases answered unpaid or handed over and validated by the server, and
 * the expired and grace notifications that UserManager.CheckUserSubscriptionAsync schedules.
 * Store.SetPaid and Store.SetGrace set the user's state on the server before a check. Settings
 * holds the last reminder times that limit each notification to one a day.
 */
using System;
using System.Linq;
using Garrefen.Mobile.Helpers;
using Garrefen.Mobile.ViewModels;
using Garrefen.Mobile.Views;
using Plugin.InAppBilling;
using Xunit;

namespace Garrefen.Tests
{
    public class SubscriptionTests
    {
        /// <summary>
        /// Plans are bought on the list the gate offers for paid content.
        /// </summary>
        static void OpenPlansFromTheGate(TestDevice device)
        {
            device.Phone.AnswerNextAlert(true);
            device.Phone.Select("Сон");
            Assert.IsType<SubscriptionPlansListPage>(device.Phone.CurrentPage);
        }

        /// <summary>
        /// Remove both reports and clears a scheduled notification, so each call sees only what was
        /// scheduled for that id since the previous call.
        /// </summary>
        static bool Notified(TestDevice device, int id) => device.Phone.Notifications.Scheduled.Remove(id);

        [Fact]
        public void ExpiredUserBuysFromTheBannerWithTheServersAndroidPlans()
        {
            using (var device = new TestDevice())
            {
                device.SignedInUser();
                device.Start();
                device.Phone.Tap("Профиль");
                device.Phone.Tap("Подписки");

                Assert.IsType<ExpirationBannerPage>(device.Phone.CurrentPage);
                var screen = device.Phone.Screen();
                Assert.Contains("Срок вашей подписки закончился.", screen);
                // The view model must hold exactly these two SKUs, in this order.
                Assert.Equal(new[] { "sub_monthly.android", "sub_yearly.android" }, device.ViewModel<SubscriptionPlansViewModel>().SubscriptionPlansList.Select(p => p.ProductSku));
                Assert.Contains("Monthly | Месяц — 299 ₽", screen);

                device.Phone.Select("Monthly");
                // With nothing handed to the billing implementation, the purchase ends unpaid: the
                // failure alert shows and the subscription stays expired.
                Assert.Equal("[alert] Подписка: Покупка не совершена. [] [OK] -> OK", device.Phone.Alerts.Last());
                Assert.True(Settings.SubscriptionExpired);
            }
        }

        [Fact]
        public void PurchaseAnsweredUnpaidShowsMessageAndGivesNoSubscription()
        {
            using (var device = new TestDevice())
            {
                device.SignedInUser();
                device.Start();
                OpenPlansFromTheGate(device);
                device.Phone.Select("Monthly");

                Assert.Equal("[alert] Подписка: Покупка не совершена. [] [OK] -> OK", device.Phone.Alerts.Last());
                Assert.True(Settings.SubscriptionExpired);
                // No order id is kept, and PurchaseInProgress must be back to false.
                Assert.Null(Settings.SubscriptionPurchaseOrderId);
                Assert.False(device.ViewModel<SubscriptionPlansViewModel>().PurchaseInProgress);
            }
        }

        [Fact]
        public void HandedPurchaseValidatedByTheServerGivesASubscription()
        {
            using (var device = new TestDevice())
            {
                var userId = device.SignedInUser();
                device.Start();
                OpenPlansFromTheGate(device);
                // The server is set to report the user as paid, and a purchase for the yearly SKU
                // is handed over before the selection, so the Yearly plan receives it.
                device.Store.SetPaid(userId);
                InAppBillingImplementation.HandOver(new InAppBillingPurchase { Id = "order-1", ProductId = "sub_yearly.android", PurchaseToken = "token-1" });

                device.Phone.Select("Yearly");

                Assert.Equal("[alert] Подписка: Спасибо! Подписка оформлена. [] [OK] -> OK", device.Phone.Alerts.Last());
                Assert.False(Settings.SubscriptionExpired);
                // A validated purchase records today's date and the order id, and its token is
                // acknowledged with the billing implementation.
                Assert.Equal(DateTime.Today, Settings.SubscriptionPurchaseDate);
                Assert.Equal("order-1", Settings.SubscriptionPurchaseOrderId);
                Assert.Contains("token-1", ((InAppBillingImplementation)CrossInAppBilling.Current).AcknowledgedTokens);
            }
        }

        [Fact]
        public void ExpiredReminderComesOnceADayAndBeforeGrace()
        {
            using (var device = new TestDevice())
            {
                var userId = device.SignedInUser();
                // Three grace days are set on the server before the start, yet the start schedules
                // only the expired notification and not the grace one.
                device.Store.SetGrace(userId, 3);
                device.Start();
                Assert.True(Notified(device, NotificationsHelper.SubscriptionExpiredNotificationId));
                Assert.False(Notified(device, NotificationsHelper.SubscriptionInGraceNotificationId));

                // A second check on the same day adds nothing; moving the last reminder back one
                // day lets the next check schedule it again.
                device.Run(() => UserManager.CheckUserSubscriptionAsync(true));
                Assert.False(Notified(device, NotificationsHelper.SubscriptionExpiredNotificationId));

                Settings.LastExpiredReminderTime = DateTime.Today.AddDays(-1);
                device.Run(() => UserManager.CheckUserSubscriptionAsync(true));
                Assert.True(Notified(device, NotificationsHelper.SubscriptionExpiredNotificationId));
            }
        }

        [Fact]
        public void GraceRemindersComeOnDaysSevenThreeAndOneOnceADay()
        {
            using (var device = new TestDevice())
            {
                var userId = device.SignedInUser();
                device.Store.SetPaid(userId);
                device.Start();

                // Each round moves the last grace reminder back a day, so only the days left
                // decide: 7, 3 and 1 remind, while 5 does not.
                foreach (var (daysLeft, reminded) in new[] { (7, true), (5, false), (3, true), (1, true) })
                {
                    device.Store.SetGrace(userId, daysLeft);
                    Settings.LastInGraceReminderTime = DateTime.Today.AddDays(-1);
                    Assert.True(device.Run(() => UserManager.CheckUserSubscriptionAsync(false)).success);
                    Assert.Equal(reminded, Notified(device, NotificationsHelper.SubscriptionInGraceNotificationId));
                }

                // Without moving it back, a check on the day of the last reminder schedules none.
                device.Run(() => UserManager.CheckUserSubscriptionAsync(false));
                Assert.False(Notified(device, NotificationsHelper.SubscriptionInGraceNotificationId));
            }
        }
    }
}
