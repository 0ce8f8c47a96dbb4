/*
 * Shows one group's podcasts. It loads them the first time the page appears and sends a selected
 * podcast through PodcastPage.OpenAsync, the shared subscription gate.
 */
using Garrefen.Mobile.ViewModels;
using Xamarin.Forms;

namespace Garrefen.Mobile.Views
{
    public partial class PodcastsListPage : ContentPage
    {
        public PodcastsListPage(PodcastGroupItemViewModel groupItem)
        {
            InitializeComponent();
            BindingContext = new PodcastsListViewModel(groupItem);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Previewers skip loading, which would call services and Settings.
            if (DesignMode.IsDesignModeEnabled)
            {
                return;
            }

            // Podcasts load once per page instance; returning from a podcast reuses the list.
            if (BindingContext is PodcastsListViewModel viewModel && viewModel.PodcastsList.Count == 0)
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
                    // Selection is cleared before opening, so the same row can be chosen again.
                    // The resulting null selection event is ignored by the null check above.
                    listView.SelectedItem = null;
                }

                await PodcastPage.OpenAsync(this, podcastItem);
            }
        }

        private void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Also clears a selection left after a tap, so a highlighted row doesn't stay
            // selected.
            if (sender is ListView listView && listView.SelectedItem != null)
            {
                listView.SelectedItem = null;
            }
        }
    }
}
