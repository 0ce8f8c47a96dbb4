/*
 * Loads one group's podcasts for the signed-in user into a bindable list that its page fills when
 * it first appears.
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
    /// The podcasts of one group without child groups.
    /// </summary>
    public class PodcastsListViewModel : BaseViewModel
    {
        private readonly PodcastService _podcastService = new PodcastService();

        public PodcastGroupItemViewModel GroupItem { get; }

        public ObservableRangeCollection<PodcastItemViewModel> PodcastsList { get; } = new ObservableRangeCollection<PodcastItemViewModel>();

        public ICommand LoadPodcastsCommand { get; }

        public PodcastsListViewModel(PodcastGroupItemViewModel groupItem)
        {
            GroupItem = groupItem;
            // A null group still builds (with a null title). Loading then throws on GroupItem.Id
            // inside the try, and ExceptionHandler receives the error without an alert.
            Title = groupItem?.Name;
            LoadPodcastsCommand = new Command(async () => await ExecuteLoadPodcastsCommandAsync());
        }

        private async Task ExecuteLoadPodcastsCommandAsync()
        {
            try
            {
                var podcasts = await _podcastService.GetPodcastGroupPodcastVMsAsync(GroupItem.Id, Settings.UserId);
                // A null reply keeps the current items. Otherwise ReplaceRange swaps the whole
                // list in one step.
                if (podcasts != null)
                {
                    PodcastsList.ReplaceRange(podcasts);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler(ex, "Не удалось загрузить медитации.", showAlert: false);
            }
        }
    }
}
