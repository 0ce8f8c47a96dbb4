using Garrefen.Mobile.Helpers;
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

        /// <summary>
        /// Same subscription flow as the home page's new podcasts, opening PodcastPage.
        /// </summary>
        private async void OnItemSelected(object sender, SelectedItemChangedEventArgs args)
        {
            var podcastItem = args.SelectedItem as PodcastItemViewModel;
            if (podcastItem != null)
            {
                if (sender is ListView listView)
                {
                    listView.SelectedItem = null;
                }

                await UserManager.CheckSubscriptionAsync(
                    podcastItem.AccessType,
                    async () =>
                    {
                        await Navigation.PushAsync(new PodcastPage(podcastItem));
                    },
                    async () =>
                    {
                        if (await DisplayAlert("Спасибо за проявленный интерес", "На создание и поддержку приложения мы тратим большое количество ресурсов. Мы будем признательны, если Вы поддержите проект Здесь и Сейчас и оформите платную подписку. Выберите подписку и получите доступ ко всем медитациям.", "Выбрать", "Не сейчас"))
                        {
                            await Navigation.PushAsync(new SubscriptionPlansListPage());
                        }
                    },
                    async () =>
                    {
                        await Navigation.PushAsync(new SubscriptionPlansListPage());
                    });
            }
        }

        private void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (sender is ListView listView && listView.SelectedItem != null)
            {
                listView.SelectedItem = null;
            }
        }
    }
}
