/*
 * Drives the app through the DroidHost phone against an API started anew for each test, and checks
 * browsing of the podcast catalogue: what the main page lists, when new podcasts reload, how
 * groups open, playback, download and favourites, the subscription gate and the rating prompt.
 * Each test signs a user in before Start, so the app opens on its main page rather than on login.
 * Settings is process-wide static state, so tests write its values directly to stage times and
 * counts, and TestDevice clears other static state between tests, with parallel runs disabled.
 */
using System;
using System.IO;
using System.Linq;
using Garrefen.Dto.Entity;
using Garrefen.Mobile.Helpers;
using Garrefen.Mobile.Services;
using Garrefen.Mobile.Views;
using Xunit;

namespace Garrefen.Tests
{
    public class BrowseTests
    {
        [Fact]
        public void MainPageShowsRootGroupsAndNewPodcasts()
        {
            using (var device = new TestDevice())
            {
                device.SignedInUser();
                device.Start();

                var screen = device.Phone.Screen();
                foreach (var text in new[] { "Основы", "Сон", "Практики", "Глубокий сон | 15:00", "Спокойствие за 10 минут | 10:00" })
                    Assert.Contains(text, screen);
                // "Дыхание" is a child group under "Практики", so its absence shows that only root
                // groups reach the main page.
                Assert.DoesNotContain("Дыхание", screen);
                // Start must have refreshed new podcasts itself, so the stored refresh time lies
                // within the last minute.
                Assert.True(DateTime.Now - Settings.LastRefreshTimeNewPodcast < TimeSpan.FromMinutes(1));
            }
        }

        [Fact]
        public void NewPodcastsReloadOnReturnOnlyAfterAnHour()
        {
            using (var device = new TestDevice())
            {
                device.SignedInUser();
                device.Start();

                // A refresh time 30 minutes old is under the hour, so returning to the main page
                // must leave it unchanged; one two hours old must be replaced by a fresh refresh.
                var halfAnHourAgo = DateTime.Now.AddMinutes(-30);
                Settings.LastRefreshTimeNewPodcast = halfAnHourAgo;
                device.Phone.Tap("О нас");
                device.Phone.Back();
                Assert.Equal(halfAnHourAgo, Settings.LastRefreshTimeNewPodcast);

                Settings.LastRefreshTimeNewPodcast = DateTime.Now.AddHours(-2);
                device.Phone.Tap("О нас");
                device.Phone.Back();
                Assert.True(DateTime.Now - Settings.LastRefreshTimeNewPodcast < TimeSpan.FromMinutes(1));
            }
        }

        [Fact]
        public void GroupWithChildrenOpensChildrenAndGroupWithoutChildrenListsPodcasts()
        {
            using (var device = new TestDevice())
            {
                device.SignedInUser();
                device.Start();

                // "Практики" has children, so selecting it opens another group list; "Дыхание" has
                // none, so selecting it lists its podcasts.
                device.Phone.Select("Практики");
                Assert.IsType<PodcastGroupsListPage>(device.Phone.CurrentPage);
                Assert.Contains("Дыхание | Дыхательные практики", device.Phone.Screen());

                device.Phone.Select("Дыхание");
                Assert.IsType<PodcastsListPage>(device.Phone.CurrentPage);
                Assert.Contains("Дыхание 4-7-8 | 4:00", device.Phone.Screen());
            }
        }

        [Fact]
        public void PodcastPlaysDownloadsAndBecomesFavourite()
        {
            using (var device = new TestDevice())
            {
                var userId = device.SignedInUser();
                device.Start();
                device.Phone.Select("Основы");
                device.Phone.Select("Осознанное дыхание");

                device.Phone.Tap("Слушать");
                // With no download yet, the player streams podcast 2 from the API's content URL,
                // and that URL serves the audio bytes.
                Assert.Equal(device.ApiUrl + "/podcastdata/2/content", device.Phone.Player.NowPlaying);
                Assert.StartsWith("ID3 placeholder audio 2", device.Get("/podcastdata/2/content"));

                // A session shorter than a minute is not recorded.
                device.Phone.Tap("Стоп");
                Assert.Null(device.Phone.Player.NowPlaying);
                Assert.Empty(device.Store.Find(userId).Statistics);
                // ListenedPodcastCount is the count the rating prompt test below depends on, so a
                // short session must leave it at zero as well.
                Assert.Equal(0, Settings.ListenedPodcastCount);

                device.Phone.Tap("Скачать");
                // Download writes the catalogue's bytes for podcast 2 to podcast_2.mp3 in the
                // device's Documents folder, and the next play uses that local file instead of the
                // URL.
                Assert.Equal(device.Store.Catalogue.PodcastData.Single(d => d.PodcastId == 2).Data, File.ReadAllBytes(device.PersonalPath("podcast_2.mp3")));
                device.Phone.Tap("Слушать");
                Assert.Equal(device.PersonalPath("podcast_2.mp3"), device.Phone.Player.NowPlaying);

                // The favourite is stored in the server's record for the user, and the button
                // label switches to the removal text.
                device.Phone.Tap("В избранное");
                Assert.Equal(2, device.Store.Find(userId).Favorites.Single().PodcastId);
                Assert.Contains("[Убрать из избранного]", device.Phone.Screen());
            }
        }

        [Fact]
        public void LeavingWhilePlayingStopsAndRemindsOfTheUnfinishedSession()
        {
            using (var device = new TestDevice())
            {
                device.SignedInUser();
                device.Start();
                device.Phone.Select("Основы");
                device.Phone.Select("Осознанное дыхание");
                device.Phone.Tap("Слушать");

                // Going back while audio plays must stop it and schedule the not-finished
                // notification under its fixed id.
                device.Phone.Back();

                Assert.Null(device.Phone.Player.NowPlaying);
                Assert.True(device.Phone.Notifications.Scheduled.ContainsKey(NotificationsHelper.NotFinishedNotificationId));
            }
        }

        [Fact]
        public void OnlySessionsOfAMinuteOrMoreReachTheServer()
        {
            using (var device = new TestDevice())
            {
                var userId = device.SignedInUser();
                device.Start();
                var service = new UserStatisticService();

                // The cut-off is 60 seconds: 59 is refused with a null result and nothing stored,
                // while 60 is accepted and is the single statistic the server then holds.
                Assert.Null(device.Run(() => service.AddUserStatisticsAsync(userId, 3, StatisticTypeName.Session, DateTimeOffset.Now, 59)));
                Assert.NotNull(device.Run(() => service.AddUserStatisticsAsync(userId, 3, StatisticTypeName.Session, DateTimeOffset.Now, 60)));

                Assert.Equal(60, device.Store.Find(userId).Statistics.Single().StatisticValue);
            }
        }

        [Fact]
        public void GateOpensFreeContentAndOffersPlansForPaidContentWhenExpired()
        {
            using (var device = new TestDevice())
            {
                device.SignedInUser();
                device.Start();
                Assert.True(Settings.SubscriptionExpired);

                // "Сон" is paid content: the first selection only shows the offer alert and stays
                // on the main page; once the next alert is set to be answered yes, the same
                // selection opens the plan list.
                device.Phone.Select("Сон");
                Assert.StartsWith("[alert] Спасибо за проявленный интерес", device.Phone.Alerts.Single());
                Assert.IsType<MainPage>(device.Phone.CurrentPage);

                device.Phone.AnswerNextAlert(true);
                device.Phone.Select("Сон");
                Assert.IsType<SubscriptionPlansListPage>(device.Phone.CurrentPage);

                device.Phone.Tap("На главную");
                // "Основы" is free, so even with the subscription expired it opens straight to its
                // podcasts.
                device.Phone.Select("Основы");
                Assert.IsType<PodcastsListPage>(device.Phone.CurrentPage);
            }
        }

        [Fact]
        public void RatingIsAskedOnceAfterFiveListenedPodcasts()
        {
            using (var device = new TestDevice())
            {
                device.SignedInUser();
                device.Start();
                // At 4 listened podcasts a return to the main page asks nothing; at 5 the prompt
                // shows on the first return only, as the single alert and single rating request
                // after two returns prove.
                Settings.ListenedPodcastCount = 4;
                device.Phone.Tap("О нас");
                device.Phone.Back();
                Assert.Empty(device.Phone.Alerts);

                Settings.ListenedPodcastCount = 5;
                device.Phone.AnswerNextAlert(true);
                device.Phone.Tap("О нас");
                device.Phone.Back();
                device.Phone.Tap("О нас");
                device.Phone.Back();

                Assert.StartsWith("[alert] Вам понравилось приложение?", device.Phone.Alerts.Single());
                Assert.Equal(1, device.Phone.Rating.Requests);
            }
        }
    }
}
