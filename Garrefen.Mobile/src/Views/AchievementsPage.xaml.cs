/*
 * Shows the achievements page and, each time it appears at runtime, asks its bound view model to
 * load the user's achievements.
 */
using Garrefen.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Garrefen.Mobile.Views
{
    public partial class AchievementsPage : ContentPage
    {
        public AchievementsPage()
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

            // Any other binding context type is silently skipped.
            if (BindingContext is AchievementsViewModel viewModel)
            {
                viewModel.LoadUserAchievementsCommand.Execute(null);
            }
        }
    }
}
