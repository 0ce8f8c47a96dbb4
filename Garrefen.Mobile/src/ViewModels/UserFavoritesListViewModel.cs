/*
 * Loads the signed-in user's favourite podcasts into a bindable list. Its page reloads the list on
 * every appearance.
 */
using Garrefen.Mobile.Helpers;
using Garrefen.Mobile.Services;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Garrefen.Mobile.ViewModels
{
    /// <summary>
    /// The signed-in user's favourite podcasts.
    /// </summary>
    public class UserFavoritesListViewModel : BaseViewModel
    {
        private readonly PodcastService _podcastService = new PodcastService();

        public ObservableRangeCollection<PodcastItemViewModel> PodcastsList { get; } = new ObservableRangeCollection<PodcastItemViewModel>();

        public ICommand LoadPodcastsCommand { get; }

        public UserFavoritesListViewModel()
        {
            Title = "Избранное";
            LoadPodcastsCommand = new Command(async () => await ExecuteLoadPodcastsCommandAsync());
        }

        private async Task ExecuteLoadPodcastsCommandAsync()
        {
            try
            {
                var podcasts = await _podcastService.GetUserFavoritePodcastVMsAsync(Settings.UserId);
                // Unlike the group list, a null reply empties the list rather than keeping the old
                // items. An exception leaves the previous items in place.
                PodcastsList.ReplaceRange(podcasts ?? new PodcastItemViewModel[0]);
            }
            catch (Exception ex)
            {
                ExceptionHandler(ex, "Не удалось загрузить избранное.", showAlert: false);
            }
        }
    }
}
