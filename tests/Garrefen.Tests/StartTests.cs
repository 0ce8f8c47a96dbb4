/*
 * Covers the app's start: which page opens with and without a stored user, creation and recreation
 * of the local SQLite database, and loading of the catalogue and the server's favourites into it.
 * It also checks that a stored user the server does not know is logged out. Tables lists the
 * tables in the device's database file by reading sqlite_master directly.
 */
using System;
using System.IO;
using System.Linq;
using Garrefen.Dto.Entity;
using Garrefen.Mobile.DataAccess;
using Garrefen.Mobile.Helpers;
using Garrefen.Mobile.Views;
using Garrefen.Mobile.Views.Account;
using Microsoft.Data.Sqlite;
using Xunit;

namespace Garrefen.Tests
{
    public class StartTests
    {
        static string[] Tables(TestDevice device)
        {
            // Pooling is off so that no pooled connection keeps the file open once the helper's
            // connection is closed.
            using (var connection = new SqliteConnection($"Data Source={device.PersonalPath("Herennow.db")};Pooling=False"))
            {
                connection.Open();
                using (var command = new SqliteCommand("select name from sqlite_master where type = 'table'", connection))
                using (var reader = command.ExecuteReader())
                    return Enumerable.Range(0, int.MaxValue).TakeWhile(_ => reader.Read()).Select(_ => reader.GetString(0)).ToArray();
            }
        }

        [Fact]
        public void FirstStartWithoutUserShowsLoginAndCreatesEveryTable()
        {
            using (var device = new TestDevice())
            {
                device.Start();

                Assert.IsType<LoginPage>(device.Phone.CurrentPage);
                Assert.Contains("[Войти]", device.Phone.Screen());
                // Every listed table must exist; tables beyond them are allowed.
                Assert.Superset(new[] { "AchievementType", "Promotion", "Podcast", "PodcastData", "PodcastGroup", "User", "UserAchievement", "UserFavorite", "UserSetting", "UserStatistic", "Thumbnail", "SubscriptionPlan" }.ToHashSet(), Tables(device).ToHashSet());
            }
        }

        [Fact]
        public void StoredUserStartsOnMainStackWithTheServersFavourites()
        {
            using (var device = new TestDevice())
            {
                var userId = device.SignedInUser();
                device.Start();
                Assert.IsType<MainPage>(device.Phone.CurrentPage);

                // A favourite made on another device, of a podcast this one has cached.
                device.Phone.Select("Основы");
                // The favourite is added on the server only after the first start, so only the
                // restart can bring it into the local UserFavorite table.
                device.Store.Find(userId).Favorites.Add(new UserFavoriteDto { Id = 2, UserId = userId, PodcastId = 2, PodcastName = "Осознанное дыхание", PodcastDescription = "Осознанное дыхание — практика", CreatedDate = DateTimeOffset.UtcNow });
                device.Restart();

                using (var db = new GarrefenContext())
                    Assert.Equal(2, db.UserFavorite.Single(f => f.UserId == userId).PodcastId);
            }
        }

        [Fact]
        public void ChangedMinorVersionRecreatesDatabase()
        {
            using (var device = new TestDevice())
            {
                device.Start(new Version(2, 4, 7));
                using (var connection = new SqliteConnection($"Data Source={device.PersonalPath("Herennow.db")};Pooling=False"))
                {
                    connection.Open();
                    // The app never creates this table, so it marks the old file; after the
                    // restart under 2.5.0 it must be gone, the app's own tables must exist again,
                    // and the stored database version must be 5, the new minor number.
                    new SqliteCommand("create table Leftover (Id int)", connection).ExecuteNonQuery();
                }
                device.Restart(new Version(2, 5, 0));

                Assert.DoesNotContain("Leftover", Tables(device));
                Assert.Contains("UserSetting", Tables(device));
                Assert.Equal(5, Settings.CurrentDbVersion);
            }
        }

        [Fact]
        public void StartDownloadsTheCatalogueIntoTheLocalDatabase()
        {
            using (var device = new TestDevice())
            {
                device.Start();

                using (var db = new GarrefenContext())
                    Assert.Equal(device.Store.Catalogue.Groups.Select(g => g.Id).OrderBy(id => id), db.PodcastGroup.Select(g => g.Id).OrderBy(id => id).ToList());
            }
        }

        [Fact]
        public void StoredUserUnknownToServerIsLoggedOutToLogin()
        {
            using (var device = new TestDevice())
            {
                // Id 42 is stored without adding a user to the server, so the start's user check
                // fails and logs out.
                Xamarin.Essentials.Preferences.Set("UserId", 42);
                device.Start();

                Assert.IsType<LoginPage>(device.Phone.CurrentPage);
                Assert.Equal(0, Settings.UserId);
            }
        }
    }
}
