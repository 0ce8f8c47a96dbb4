/*
 * Shows the child groups of one parent group. Setting ParentGroupItem also sets the page title to
 * the parent's name. The load command asks PodcastGroupService for the groups under the parent's
 * Id and replaces the list. ParentGroupItem must be set before the command runs; until then the
 * command does nothing.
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
    /// The child groups of ParentGroupItem.
    /// </summary>
    public class PodcastGroupsViewModel : BaseViewModel
    {
        private readonly PodcastGroupService _podcastGroupService = new PodcastGroupService();

        private PodcastGroupItemViewModel _parentGroupItem;
        public PodcastGroupItemViewModel ParentGroupItem
        {
            get => _parentGroupItem;
            // Title takes value?.Name, so clearing the parent sets a null title. onChanged runs
            // only when the reference actually changes.
            set => SetProperty(ref _parentGroupItem, value, onChanged: () => Title = value?.Name);
        }

        public ObservableRangeCollection<PodcastGroupItemViewModel> PodcastGroupsList { get; } = new ObservableRangeCollection<PodcastGroupItemViewModel>();

        public ICommand LoadPodcastGroupsCommand { get; }

        public PodcastGroupsViewModel()
        {
            LoadPodcastGroupsCommand = new Command(async () => await ExecuteLoadPodcastGroupsCommandAsync());
        }

        private async Task ExecuteLoadPodcastGroupsCommandAsync()
        {
            if (ParentGroupItem == null)
            {
                return;
            }

            try
            {
                var groups = await _podcastGroupService.GetPodcastGroupVMsAsync(ParentGroupItem.Id);
                if (groups != null)
                {
                    // A null result leaves the previous parent's children in the list.
                    PodcastGroupsList.ReplaceRange(groups);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler(ex, "Не удалось загрузить разделы.", showAlert: false);
            }
        }
    }
}
