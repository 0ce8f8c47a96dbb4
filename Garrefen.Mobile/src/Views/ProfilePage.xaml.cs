/*
 * Reloads the profile each time the page appears. The constructor sets no BindingContext, so a
 * ProfileViewModel must be supplied elsewhere, or nothing loads.
 */
using Garrefen.Mobile.ViewModels;
using Xamarin.Forms;

namespace Garrefen.Mobile.Views
{
    public partial class ProfilePage : ContentPage
    {
        public ProfilePage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (DesignMode.IsDesignModeEnabled)
            {
                return;
            }

            if (BindingContext is ProfileViewModel viewModel)
            {
                viewModel.LoadProfileCommand.Execute(null);
            }
        }
    }
}
