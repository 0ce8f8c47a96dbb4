/*
 * A banner whose start button switches the app to the main navigation stack.
 */
using Garrefen.Mobile.Helpers;
using System;
using Xamarin.Forms;

namespace Garrefen.Mobile.Views
{
    public partial class WelcomeBannerPage : ContentPage
    {
        public WelcomeBannerPage()
        {
            InitializeComponent();
        }

        private async void Start_Clicked(object sender, EventArgs e)
        {
            await NavigationHelper.SwitchNavigationStackAsync(NavigationStackType.Main, true);
        }
    }
}
