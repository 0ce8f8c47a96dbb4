/*
 * Lists the user's favourites and opens a selected one through PodcastPage.OpenAsync. The
 * constructor sets no BindingContext, so a UserFavoritesListViewModel must come from elsewhere.
 * The list reloads on every appearance, unlike the group list.
 */
using Garrefen.Mobile.ViewModels;
using Xamarin.Forms;

namespace Garrefen.Mobile.Views
{
    public partial class UserFavoritesListPage : ContentPage
    {
        public UserFavoritesListPage()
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

            // Favourites reload on every appearance, so a change made on a podcast page shows.
            if (BindingContext is UserFavoritesListViewModel viewModel)
            {
                viewModel.LoadPodcastsCommand.Execute(null);
            }
        }

        private async void OnItemSelected(object sender, SelectedItemChangedEventArgs args)
        {
            var podcastItem = args.SelectedItem as PodcastItemViewModel;
            if (podcastItem != null)
            {
                if (sender is ListView listView)
                {
                    // Cleared before opening, so the same favourite can be chosen again. The null
                    // selection event that follows is skipped above.
                    listView.SelectedItem = null;
                }

                await PodcastPage.OpenAsync(this, podcastItem);
            }
        }

        private void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Clears a selection left after a tap, so the row doesn't stay highlighted.
            if (sender is ListView listView && listView.SelectedItem != null)
            {
                listView.SelectedItem = null;
            }
        }
    }
}
