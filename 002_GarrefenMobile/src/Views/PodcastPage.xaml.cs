using Garrefen.Mobile.ViewModels;
using Xamarin.Forms;

namespace Garrefen.Mobile.Views
{
    public partial class PodcastPage : ContentPage
    {
        public PodcastPage(PodcastItemViewModel podcastItem)
        {
            InitializeComponent();
            BindingContext = new PodcastViewModel(podcastItem);
        }

        protected override async void OnDisappearing()
        {
            base.OnDisappearing();

            if (BindingContext is PodcastViewModel viewModel)
            {
                await viewModel.LeaveAsync();
            }
        }
    }
}
