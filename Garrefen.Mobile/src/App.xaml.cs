/*
 * Sets up the app at launch and reacts to its lifecycle events. The constructor applies the theme
 * and mappings, registers services, and rebuilds the local database when the app's minor version
 * differs from the stored one. It then listens for notification taps and picks the main or login
 * navigation stack. OnStart finds the API endpoint when online, syncs content and user data, and
 * checks the subscription. The static inBackground flag, set by OnSleep and cleared by OnStart and
 * OnResume, makes a start after backgrounding skip the downloads and the subscription message.
 */
using Garrefen.Mobile.DataAccess;
using Garrefen.Mobile.Helpers;
using Garrefen.Mobile.Interfaces;
using Garrefen.Mobile.Services;
using Garrefen.Mobile.Views.Account;
using System;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Garrefen.Mobile
{
    public partial class App : Application
    {
        /// <summary>
        /// Static, so it keeps its value across App events; true only between OnSleep and the next
        /// OnStart or OnResume.
        /// </summary>
        public static bool inBackground;
        public App()
        {
            InitializeComponent();

            ThemeHelper.SetAppTheme();
            AutoMapperHelper.Initialize();

            // The helpers fetch these services through DependencyService.
            DependencyService.Register<PodcastGroupService>();
            DependencyService.Register<UserFavoriteService>();
            DependencyService.Register<UserAchievementService>();
            DependencyService.Register<UserSettingService>();
            DependencyService.Register<UserService>();
            DependencyService.Register<SubscriptionService>();

            // Runs synchronously inside the constructor, so any database drop and create finishes
            // before the navigation stack is chosen.
            EnsureDatabase();

            MessagingCenter.Subscribe<object, int>(this, "NotificationId", (sender, noteId) =>
            {
                // Only these two notification ids lead to the main stack; any other id is ignored.
                if (noteId == NotificationsHelper.NotFinishedNotificationId || noteId == NotificationsHelper.ReminderNotificationId)
                {
                    NavigationHelper.SwitchNavigationStack(NavigationStackType.Main, false);
                }
            });

            // A positive stored user id counts as signed in; zero or a negative id shows the login
            // stack.
            if (Settings.UserId > 0)
            {
                NavigationHelper.SwitchNavigationStack(NavigationStackType.Main, true);
            }
            else
            {
                NavigationHelper.SwitchNavigationStack(NavigationStackType.Login, false);
            }

            Current.RequestedThemeChanged += (s, a) =>
            {
            };
        }

        void EnsureDatabase()
        {
            try
            {
                string buildVersion = DependencyService.Get<IAppInfo>().GetVersionNumber();
                string buildNumber = DependencyService.Get<IAppInfo>().GetBuildNumber();
                // For example, version "2.5" with build "31" gives "2.5.31", whose Minor is 5; a
                // string that Version cannot parse throws, and the outer catch then skips all
                // database setup.
                var version = new Version(buildVersion + "." + buildNumber);
                int dbVersion = version.Minor;
                using (GarrefenContext db = new GarrefenContext())
                {
                    try
                    {
                        if (dbVersion != Settings.CurrentDbVersion)
                        {
                            db.Database.EnsureDeletedAsync().GetAwaiter().GetResult();
                        }
                    }
                    catch (Exception)
                    {
                        // Database is busy: the old version stays recorded, so the next start
                        // tries the rebuild again.
                        dbVersion = Settings.CurrentDbVersion;
                    }
                    // This also runs after a failed delete, and then keeps the old database as is.
                    db.Database.EnsureCreatedAsync().GetAwaiter().GetResult();
                    // Stored only after the create step, so a changed minor version drops the
                    // database just once.
                    Settings.CurrentDbVersion = dbVersion;
                }
            }
            catch (Exception)
            {
            }
        }

        protected override async void OnStart()
        {
            // Handle when your app starts
            base.OnStart();

            try
            {
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    await Settings.DetectApiEndpoint(false);
                }


                if (!inBackground)
                {
                    await SyncHelper.DownloadGroupsAndPodcasts();
                }


                bool registered = await UserManager.CheckUserRegisteredAsync();

                // The login stack is set only if a LoginPage is not already on top, so the page
                // open now is not replaced by a new one.
                if (!registered && !(MainPage is NavigationPage np && np.Pages?.LastOrDefault() is LoginPage))
                {
                    NavigationHelper.SwitchNavigationStack(NavigationStackType.Login, false);
                }
                else if (registered)
                {
                    if (!inBackground)
                    {
                        await SyncHelper.DownloadUserData();
                    }
                    // The subscription message is shown only on a fresh start, not after returning
                    // from the background.
                    await UserManager.CheckUserSubscriptionAsync(showMessage: !inBackground);
                }

                NotificationsHelper.InitReminderNotificationsAsync();
            }
            catch (Exception) { }

            // Reached even when a step above throws, since the catch swallows the exception.
            inBackground = false;
        }

        protected override void OnSleep()
        {
            base.OnSleep();
            inBackground = true;
        }

        protected override async void OnResume()
        {
            base.OnResume();
            // Checks the subscription again on resume with showMessage false.
            await UserManager.CheckUserSubscriptionAsync(false);
            inBackground = false;
        }
    }
}
