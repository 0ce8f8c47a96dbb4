/*
 * Backs the home page with two lists filled by separate commands: root podcast groups from
 * PodcastGroupService and the user's new podcasts from PodcastService. Each command replaces its
 * list only when the service returns non-null, so a null result leaves the earlier rows in place.
 * Any exception is logged without an alert. Loading new podcasts also records the refresh time in
 * Settings.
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
    /// Home page: the root podcast groups and the newest podcasts.
    /// </summary>
    public class MainViewModel : BaseViewModel
    {
        private readonly PodcastGroupService _podcastGroupService = new PodcastGroupService();
        private readonly PodcastService _podcastService = new PodcastService();

        public ObservableRangeCollection<PodcastGroupItemViewModel> PodcastGroupsList { get; } = new ObservableRangeCollection<PodcastGroupItemViewModel>();
        public ObservableRangeCollection<PodcastItemViewModel> NewPodcastsList { get; } = new ObservableRangeCollection<PodcastItemViewModel>();

        public ICommand LoadRootPodcastGroupsCommand { get; }
        public ICommand LoadNewPodcastsCommand { get; }

        public MainViewModel()
        {
            Title = "Здесь и Сейчас";
            // The two commands are independent and neither checks IsBusy, so both may run at once,
            // and a repeated call starts another load.
            LoadRootPodcastGroupsCommand = new Command(async () => await ExecuteLoadRootPodcastGroupsCommandAsync());
            LoadNewPodcastsCommand = new Command(async () => await ExecuteLoadNewPodcastsCommandAsync());
        }

        private async Task ExecuteLoadRootPodcastGroupsCommandAsync()
        {
            try
            {
                // Group 0 stands for the top level.
                var groups = await _podcastGroupService.GetPodcastGroupVMsAsync(0);
                if (groups != null)
                {
                    PodcastGroupsList.ReplaceRange(groups);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler(ex, "Не удалось загрузить разделы.", showAlert: false);
            }
        }

        private async Task ExecuteLoadNewPodcastsCommandAsync()
        {
            try
            {
                // The refresh stamp is written even when the service returns null, but not when
                // the call throws, because the exception skips it. DateTime.Now is local time, so
                // the stamp follows the device's clock and time zone.
                var podcasts = await _podcastService.GetNewPodcastsVmAsync(Settings.UserId);
                if (podcasts != null)
                {
                    NewPodcastsList.ReplaceRange(podcasts);
                }
                // The page reloads new podcasts only once the hour since this mark has passed.
                Settings.LastRefreshTimeNewPodcast = DateTime.Now;
            }
            catch (Exception ex)
            {
                ExceptionHandler(ex, "Не удалось загрузить новые медитации.", showAlert: false);
            }
        }
    }
}
