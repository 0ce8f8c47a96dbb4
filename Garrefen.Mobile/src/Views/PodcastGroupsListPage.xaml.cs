/*
 * Shows the child groups of one podcast group. The parent is kept both in a field and on the bound
 * PodcastGroupsViewModel, and OnAppearing restores it to the view model when it is missing, then
 * loads the groups once. Selecting a group runs the same subscription check as the home page,
 * drilling into subgroups or into podcasts.
 */
using Garrefen.Mobile.Helpers;
using Garrefen.Mobile.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Garrefen.Mobile.Views
{
    public partial class PodcastGroupsListPage : ContentPage
    {
        /// <summary>
        /// Copy of the parent that OnAppearing hands to the view model whenever the view model's
        /// ParentGroupItem is null.
        /// </summary>
        private PodcastGroupItemViewModel _parentGroupItem;

        public PodcastGroupsListPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Chaining to the parameterless constructor runs InitializeComponent first, so any
        /// BindingContext it sets is already available here.
        /// </summary>
        public PodcastGroupsListPage(PodcastGroupItemViewModel parentGroupItem) : this()
        {
            _parentGroupItem = parentGroupItem;
            if (BindingContext is PodcastGroupsViewModel viewModel)
            {
                viewModel.ParentGroupItem = parentGroupItem;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (DesignMode.IsDesignModeEnabled)
            {
                return;
            }

            if (BindingContext is PodcastGroupsViewModel viewModel)
            {
                // Setting the parent before the load command runs means the load sees it.
                if (viewModel.ParentGroupItem == null)
                {
                    viewModel.ParentGroupItem = _parentGroupItem;
                }
                // Loads only while the list is empty, so returning from a subgroup keeps the
                // current list.
                if (viewModel.PodcastGroupsList.Count == 0)
                {
                    viewModel.LoadPodcastGroupsCommand.Execute(null);
                }
            }
        }

        /// <summary>
        /// A chosen group opens either another instance of this page or the podcast list, so
        /// nesting can go as many levels deep as the groups do. Clearing the selection raises a
        /// second ItemSelected with a null item, which the null check drops.
        /// </summary>
        private async void OnItemSelected(object sender, SelectedItemChangedEventArgs args)
        {
            var groupItem = args.SelectedItem as PodcastGroupItemViewModel;
            if (groupItem != null)
            {
                if (sender is ListView listView)
                {
                    listView.SelectedItem = null;
                }

                await UserManager.CheckSubscriptionAsync(
                    groupItem.AccessType,
                    async () =>
                    {
                        if (groupItem.HasChildGroups)
                        {
                            await Navigation.PushAsync(new PodcastGroupsListPage(groupItem));
                        }
                        else
                        {
                            await Navigation.PushAsync(new PodcastsListPage(groupItem));
                        }
                    },
                    async () =>
                    {                        
                        if (await DisplayAlert("Спасибо за проявленный интерес", "На создание и поддержку приложения мы тратим большое количество ресурсов. Мы будем признательны, если Вы поддержите проект Здесь и Сейчас и оформите платную подписку. Выберите подписку и получите доступ ко всем медитациям.", "Выбрать", "Не сейчас"))
                        {
                            await Navigation.PushAsync(new SubscriptionPlansListPage());
                        }
                    },
                    async() =>
                    {
                        await Navigation.PushAsync(new SubscriptionPlansListPage());
                    });
            }
        }

        /// <summary>
        /// Clears a selection left after a tap, matching the tap handling of the other list pages.
        /// </summary>
        private void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (sender is ListView listView)
            {
                if (listView.SelectedItem != null)
                {
                    listView.SelectedItem = null;
                }
            }
        }

    }
}
