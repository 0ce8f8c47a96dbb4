/*
 * Hosts the player for one podcast item and gates entry through UserManager's subscription check.
 * OpenAsync hands that check three callbacks. The first pushes this page. The second asks in an
 * alert whether to see the plans. The third opens the plans at once.
 * UserManager.CheckSubscriptionAsync picks among them from the item's access type. On leaving, the
 * page lets its model stop any running session.
 */
using Garrefen.Mobile.Helpers;
using Garrefen.Mobile.ViewModels;
using System.Threading.Tasks;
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

        /// <summary>
        /// Opens a podcast from a list through the same subscription flow as the home page's new
        /// podcasts.
        /// </summary>
        internal static async Task OpenAsync(Page page, PodcastItemViewModel podcastItem)
        {
            await UserManager.CheckSubscriptionAsync(
                podcastItem.AccessType,
                async () =>
                {
                    await page.Navigation.PushAsync(new PodcastPage(podcastItem));
                },
                async () =>
                {
                    // DisplayAlert returns true for the accept button, so only that choice opens
                    // the plans.
                    if (await page.DisplayAlert("Спасибо за проявленный интерес", "На создание и поддержку приложения мы тратим большое количество ресурсов. Мы будем признательны, если Вы поддержите проект Здесь и Сейчас и оформите платную подписку. Выберите подписку и получите доступ ко всем медитациям.", "Выбрать", "Не сейчас"))
                    {
                        await page.Navigation.PushAsync(new SubscriptionPlansListPage());
                    }
                },
                async () =>
                {
                    await page.Navigation.PushAsync(new SubscriptionPlansListPage());
                });
        }

        /// <summary>
        /// async void, because the override must return void. base runs first. LeaveAsync then
        /// stops a playing session so that its position and statistic are recorded on back
        /// navigation too.
        /// </summary>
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
