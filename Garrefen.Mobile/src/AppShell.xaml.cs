/*
 * Sets up the app's Shell navigation: the constructor loads the XAML layout, registers string
 * routes that map names to page types for Shell.GoToAsync, and makes the shell its own binding
 * context. A menu item handler sends the user to the login route.
 */
using System;
using Garrefen.Mobile.Helpers;
using Garrefen.Mobile.ViewModels.Account;
using Garrefen.Mobile.Views;
using Garrefen.Mobile.Views.Account;
using Xamarin.Forms;

namespace Garrefen.Mobile
{
    public partial class AppShell : Shell
    {
        public AppShell()
        {
            InitializeComponent();
            // Routes must exist before any GoToAsync call names them, so registration runs during
            // construction.
            RegisterRoutes();
            // Binding to itself lets the shell's XAML bind directly to the shell's own properties.
            BindingContext = this;
        }

        void RegisterRoutes()
        {
            /* Account */
            Routing.RegisterRoute("account/login", typeof(LoginPage));
            Routing.RegisterRoute("RegisterPage", typeof(RegisterPage));
            Routing.RegisterRoute("PrivacyPolicyPage", typeof(PrivacyPolicyPage));
            Routing.RegisterRoute("TermsOfUsePage", typeof(TermsOfUsePage));

            //Register routes.
            Routing.RegisterRoute("AboutPage", typeof(AboutPage));
            Routing.RegisterRoute("AchievementsPage", typeof(AchievementsPage));
            Routing.RegisterRoute("ExpirationBannerPage", typeof(ExpirationBannerPage));
            Routing.RegisterRoute("MainPage", typeof(MainPage));
            Routing.RegisterRoute("PodcastGroupsListPage", typeof(PodcastGroupsListPage));
            // Names registered this way, including hierarchical ones like podcast/play, are pushed
            // onto the current navigation stack when GoToAsync is given them without a leading //.
            Routing.RegisterRoute("podcast/play", typeof(PodcastPage));
            Routing.RegisterRoute("PodcastsListPage", typeof(PodcastsListPage));
            Routing.RegisterRoute("ProfilePage", typeof(ProfilePage));
            Routing.RegisterRoute("SettingsPage", typeof(SettingsPage));
            Routing.RegisterRoute("SubscriptionPlansListPage", typeof(SubscriptionPlansListPage));
            Routing.RegisterRoute("UserFavoritesListPage", typeof(UserFavoritesListPage));
            Routing.RegisterRoute("WelcomeBannerPage", typeof(WelcomeBannerPage));
        }

        private async void OnMenuItemClicked(object sender, EventArgs e)
        {
            // The leading // makes this an absolute route, so Shell replaces the navigation stack
            // instead of pushing a page.
            await Current.GoToAsync($"//LoginPage");
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }
    }
}
