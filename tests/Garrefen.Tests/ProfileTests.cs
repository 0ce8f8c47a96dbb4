/*
 * Exercises the account screens: achievements the server computes from posted sessions, reminder
 * hours saved to the server and turned into daily local notifications, how stored settings
 * override defaults, the profile page's password and share links, and logout. Tests put statistics
 * or settings straight into the server's store or post them through the app's services with
 * device.Run. They then read back the phone screen, the scheduled notifications and Settings.
 */
using System;
using System.Linq;
using Garrefen.Dto.Entity;
using Garrefen.Mobile.Helpers;
using Garrefen.Mobile.Services;
using Garrefen.Mobile.Views.Account;
using Xamarin.Essentials;
using Xunit;

namespace Garrefen.Tests
{
    public class ProfileTests
    {
        /// <summary>
        /// Reminder notifications take ids from ReminderNotificationId upward, so filtering on that
        /// bound separates them from the other scheduled notifications.
        /// </summary>
        static int[] Reminders(TestDevice device) =>
            device.Phone.Notifications.Scheduled.Keys.Where(id => id >= NotificationsHelper.ReminderNotificationId).ToArray();

        [Fact]
        public void AchievementsShowWhatTheServerComputedFromTheSessions()
        {
            using (var device = new TestDevice())
            {
                var userId = device.SignedInUser();
                device.Start();
                var service = new UserStatisticService();
                // Sessions of 120 and 300 seconds make 420 seconds, the 7 minutes the screen
                // shows; both are dated within the last ten minutes, hence a current and longest
                // streak of 1 day.
                device.Run(() => service.AddUserStatisticsAsync(userId, 3, StatisticTypeName.Session, DateTimeOffset.Now.AddMinutes(-10), 120));
                device.Run(() => service.AddUserStatisticsAsync(userId, 3, StatisticTypeName.Session, DateTimeOffset.Now, 300));

                device.Phone.Tap("Достижения");

                var screen = device.Phone.Screen();
                foreach (var row in new[] { "Всего сеансов | 2", "Всего минут медитации | 7", "Обычная длительность сеанса, мин | 3", "Дней подряд сейчас | 1", "Самая длинная серия дней | 1", "Сеансов в месяц | 2" })
                    Assert.Contains(row, screen);
            }
        }

        [Fact]
        public void SavedReminderHoursReachTheServerAndScheduleDailyNotifications()
        {
            using (var device = new TestDevice())
            {
                var userId = device.SignedInUser();
                device.Start();
                device.Phone.Tap("Настройки");
                // Before any save, the reminder switch is on with hours 20 and the e-mail opt-out
                // switch is off, which is what the app shows for a user with no stored settings.
                Assert.Contains("[switch on]\nЧасы напоминаний, например 8:30, 20\n[Часы напоминаний: 20]\nНе получать письма\n[switch off]", device.Phone.Screen());

                device.Phone.Type("Часы напоминаний", "8:30, 20");
                device.Phone.Tap("Сохранить");

                Assert.Equal("8:30, 20", device.Store.Find(userId).Settings.Single(s => s.Name == "MeditateReminderHours").Value);
                // Each hour becomes one daily notification whose expected id is 100 plus the hour:
                // 8:30 gives 108 and 20 gives 120, and the minutes go only into the notification
                // time.
                Assert.Equal(new[] { 108, 120 }, Reminders(device));
                Assert.True(device.Phone.Notifications.Scheduled[120].RepeatDaily);
                Assert.Equal(new TimeSpan(8, 30, 0), device.Phone.Notifications.Scheduled[108].Time.TimeOfDay);

                // Turning switch 1 off and saving removes every reminder notification and stores
                // "False" for MeditateReminder on the server.
                device.Phone.Toggle(1, false);
                device.Phone.Tap("Сохранить");
                Assert.Empty(Reminders(device));
                Assert.Equal("False", device.Store.Find(userId).Settings.Single(s => s.Name == "MeditateReminder").Value);
            }
        }

        [Fact]
        public void ReminderHoursWithABadPartKeepTheGoodOnes()
        {
            using (var device = new TestDevice())
            {
                device.SignedInUser();
                device.Start();
                device.Phone.Tap("Настройки");
                // Parts may be split by ';' or ','; "x:15" is dropped while the rest still
                // schedule, 7 as 107 and 21:45 as 121, and the ids are kept in Settings joined
                // with ';'.
                device.Phone.Type("Часы напоминаний", "7; x:15, 21:45");
                device.Phone.Tap("Сохранить");

                Assert.Equal(new[] { 107, 121 }, Reminders(device));
                Assert.Equal("107;121", Settings.MeditateReminderNotificationIds);
            }
        }

        [Fact]
        public void StartSchedulesTheReminderHoursTheServerHolds()
        {
            using (var device = new TestDevice())
            {
                var userId = device.SignedInUser();
                // Hours the server already holds before Start are scheduled during the start,
                // without a visit to the settings page.
                device.Store.Find(userId).Settings.Add(new UserSettingDto { Id = 1, UserId = userId, Name = "MeditateReminderHours", Value = "9, 18", UpdatedDate = DateTimeOffset.UtcNow });
                device.Start();

                Assert.Equal(new[] { 109, 118 }, Reminders(device));
            }
        }

        [Fact]
        public void StoredSettingValuesWinOverDefaultsEvenWhenUnreadable()
        {
            using (var device = new TestDevice())
            {
                var userId = device.SignedInUser();
                // A stored "maybe" for EmailOptOut is no boolean, yet it still replaces the
                // default and reads as false, while the two settings with nothing stored fall back
                // to true and "20".
                device.Store.Find(userId).Settings.Add(new UserSettingDto { Id = 1, UserId = userId, Name = "EmailOptOut", Value = "maybe", UpdatedDate = DateTimeOffset.UtcNow });
                device.Start();
                var service = new UserSettingService();

                Assert.True(device.Run(() => service.GetBooleanValueAsync(userId, "MeditateReminder")));
                Assert.Equal("20", device.Run(() => service.GetStringValueAsync(userId, "MeditateReminderHours")));
                Assert.False(device.Run(() => service.GetBooleanValueAsync(userId, "EmailOptOut")));
            }
        }

        [Fact]
        public void ProfileShowsUserOpensChangePasswordAndSharesLinkWithEncodedId()
        {
            using (var device = new TestDevice())
            {
                var userId = device.SignedInUser();
                device.Start();
                device.Phone.Tap("Профиль");
                Assert.Contains("Анна\nanna@example.com\nПодписка не оформлена", device.Phone.Screen());

                device.Phone.Tap("Сменить пароль");
                // The browser must open exactly the configured change-password address, compared
                // as a normalised Uri.
                Assert.Equal(new Uri(Settings.ChangePasswordUrl).AbsoluteUri, Browser.OpenedUris.Single());

                device.Phone.Tap("Поделиться с другом");
                var link = Share.Requests.Single().Uri;
                // The share link carries utm_content URL-encoded; the digits of its value, up to
                // the encoded '&', must equal the user id times CampaignHelper.HashCode.
                var encoded = link.Split("utm_content%3D")[1].Split("%26")[0];
                Assert.Equal(userId * CampaignHelper.HashCode, int.Parse(new string(encoded.Where(char.IsDigit).ToArray())));
            }
        }

        [Fact]
        public void LogoutClearsTheAccountAndShowsLoginAlsoAfterRegistering()
        {
            using (var device = new TestDevice())
            {
                device.SignedInUser();
                device.Start();
                // A nonzero listened count is staged so that logout's reset to 0 can be seen.
                Settings.ListenedPodcastCount = 3;
                device.Phone.Tap("Профиль");
                device.Phone.Tap("Выйти");

                Assert.IsType<LoginPage>(device.Phone.CurrentPage);
                Assert.Equal(0, Settings.UserId);
                Assert.Null(Settings.Username);
                Assert.Equal(0, Settings.ListenedPodcastCount);
                Assert.False(Settings.SubscriptionExpired);
                Assert.Equal(device.ApiUrl, Settings.BaseApiEndpoint);

                // A second logout, after a fresh registration and start, must land on the login
                // page too.
                AccountTests.Register(device, "Ира", "ira@example.com", "secret1");
                device.Phone.Tap("Начать");
                device.Phone.Tap("Профиль");
                device.Phone.Tap("Выйти");
                Assert.IsType<LoginPage>(device.Phone.CurrentPage);
            }
        }
    }
}
