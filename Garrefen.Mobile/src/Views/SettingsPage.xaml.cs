/*
 * Reloads the settings on each appearance. The constructor sets no BindingContext, so a
 * SettingsViewModel must be supplied elsewhere, or nothing loads.
 */
using Garrefen.Mobile.ViewModels;
using Xamarin.Forms;

namespace Garrefen.Mobile.Views
{
    public partial class SettingsPage : ContentPage
    {
        public SettingsPage()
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

            if (BindingContext is SettingsViewModel viewModel)
            {
                viewModel.LoadSettingsCommand.Execute(null);
            }
        }
    }
}
