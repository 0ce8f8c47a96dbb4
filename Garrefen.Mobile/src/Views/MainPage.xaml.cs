/*
 * Builds the home screen by listening to the view model's podcast group collection and rebuilding
 * one single-item ListView per group inside PodcastGroupsLayout whenever that collection changes.
 * On appearing it loads groups and new podcasts the first time, later refreshes new podcasts once
 * the last refresh is over an hour old, and may show a one-time rating prompt. Group and podcast
 * selections go through UserManager.CheckSubscriptionAsync with an access type and three
 * callbacks: the first opens the content, the second asks before opening the subscription plans
 * page, and the third opens that page directly.
 */
using Garrefen.Mobile.Helpers;
using Garrefen.Mobile.Interfaces;
using Garrefen.Mobile.ViewModels;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Garrefen.Mobile.Views
{
    public partial class MainPage : ContentPage
    {
        public MainPage()
        {
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            if (DesignMode.IsDesignModeEnabled)
            {
                return;
            }

            if (BindingContext is MainViewModel viewModel)
            {
                // OnAppearing runs again each time the page is shown, for example after popping
                // back from a pushed page, so unsubscribing first keeps exactly one handler
                // attached.
                viewModel.PodcastGroupsList.CollectionChanged -= PodcastGroupsList_CollectionChanged;
                viewModel.PodcastGroupsList.CollectionChanged += PodcastGroupsList_CollectionChanged;

                // An empty list means no groups were loaded yet, so both groups and new podcasts
                // are requested; any change the group load makes to PodcastGroupsList reaches the
                // handler subscribed above, which builds the group views.
                if (viewModel.PodcastGroupsList.Count == 0)
                {
                    viewModel.LoadRootPodcastGroupsCommand.Execute(null);
                    viewModel.LoadNewPodcastsCommand.Execute(null);
                }
                else
                {
                    // Otherwise only new podcasts are refreshed, and only when more than an hour
                    // has passed since Settings.LastRefreshTimeNewPodcast, in local time; a last
                    // refresh at 10:00 triggers a reload on an appearance at 11:01 but not at
                    // 10:59.
                    DateTime currentDateTime = DateTime.Now;
                    if (currentDateTime.CompareTo(Settings.LastRefreshTimeNewPodcast.AddHours(1)) > 0)
                    {
                        viewModel.LoadNewPodcastsCommand.Execute(null);
                    }
                }

                // The prompt needs at least five listened podcasts, no earlier acceptance and no
                // earlier showing; a count of 4 skips it and a count of 5 shows it.
                bool needShowRatingRequest = !Settings.IsRatingAlreadyRequested && Settings.ListenedPodcastCount >= 5 && !Settings.IsRatingRequestAlreadyShowed;

                if (needShowRatingRequest)
                {
                    // Both values are stored before the alert is awaited, so declining still
                    // counts as shown and this check does not offer the prompt again.
                    Settings.LastRatingRequestDate = DateTime.Now;

                    Settings.IsRatingRequestAlreadyShowed = true;

                    // DisplayAlert resolves true only for the accept button; only then is
                    // acceptance recorded and the platform IAppRating service asked to open the
                    // store rating.
                    if (await DisplayAlert("Вам понравилось приложение?", $"Пожалуйста, оставьте отзыв на \"Здесь и Сейчас\" в магазине {DeviceHelper.GetStoreName()}", "Оценить", "Не сейчас"))
                    {
                        Settings.IsRatingAlreadyRequested = true;

                        DependencyService.Get<IAppRating>().RateApp();
                    }
                }
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        /// <summary>
        /// Rebuilds the whole group area on every change event, whatever the change kind. A change
        /// that leaves the list empty, or a sender that is not an ObservableRangeCollection of
        /// group view models, leaves the existing views in place.
        /// </summary>
        private void PodcastGroupsList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            try
            {
                var podcastGroupsList = sender as ObservableRangeCollection<PodcastGroupItemViewModel>;
                if (podcastGroupsList != null && podcastGroupsList.Count > 0)
                {
                    PodcastGroupsLayout.Children.Clear();
                    CreateListViewsWithFastImage(podcastGroupsList);
                }
            }
            catch (Exception)
            {
                // On a failure, the label is appended after any views that were already added
                // before the exception.
                PodcastGroupsLayout.Children.Add(new Label { Text = "Cannot get list of podcast groups" });
            }
        }

        /// <summary>
        /// Performs the same clear-and-rebuild as the change handler, but without the empty check
        /// or the error label.
        /// </summary>
        private void UpdateListViews(IList<PodcastGroupItemViewModel> podcastGroupsList)
        {
            PodcastGroupsLayout.Children.Clear();
            CreateListViewsWithFastImage(podcastGroupsList);
        }

        /// <summary>
        /// Builds the same per-group ListViews, using a plain 75 by 75 Image and a bold label in a
        /// platform-specific DIN Pro font in place of the cached SVG image.
        /// </summary>
        [Obsolete]
        private void CreateListViews(IList<PodcastGroupItemViewModel> podcastGroupsList)
        {
            if (podcastGroupsList != null)
            {
                var loadedListViewCount = 0;
                foreach (var podcastGroup in podcastGroupsList)
                {
                    DataTemplate dataTemplate = new DataTemplate(() =>
                    {
                        StackLayout layout = new StackLayout();
                        Image image = new Image
                        {
                            Aspect = Aspect.AspectFit,
                            HeightRequest = 75,
                            WidthRequest = 75,
                            HorizontalOptions = LayoutOptions.CenterAndExpand,
                            VerticalOptions = LayoutOptions.CenterAndExpand,
                        };

                        string fontFamily;
                        // Each platform resolves bundled fonts differently: iOS uses the family
                        // name, Android uses the asset file name plus the family after '#', and
                        // other platforms use a packaged asset path.
                        switch (Device.RuntimePlatform)
                        {
                            case Device.iOS:
                                fontFamily = "DIN Pro Regular";
                                break;
                            case Device.Android:
                                fontFamily = "DINPro.ttf#DIN Pro Regular";
                                break;
                            default:
                                fontFamily = "Assets/Fonts/DINPro.ttf#DIN Pro Regular";
                                break;
                        }
                        Label label = new Label
                        {
                            FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                            HorizontalOptions = LayoutOptions.Center,
                            TextColor = Color.FromRgb(0, 0, 89),
                            FontAttributes = FontAttributes.Bold,
                            FontFamily = fontFamily

                        };
                        label.SetBinding(Label.TextProperty, nameof(PodcastGroupItemViewModel.Name));
                        layout.Children.Add(image);
                        layout.Children.Add(label);
                        return new ViewCell { View = layout };
                    });

                    ListView localListView = new ListView(ListViewCachingStrategy.RecycleElement)
                    {
                        HasUnevenRows = true,
                        ItemTemplate = dataTemplate,
                        RowHeight = 150,
                        WidthRequest = 150,
                        HeightRequest = 150,
                        SeparatorVisibility = SeparatorVisibility.None,
                        ItemsSource = new List<PodcastGroupItemViewModel> { podcastGroup },
                        VerticalScrollBarVisibility = ScrollBarVisibility.Never,
                        HorizontalScrollBarVisibility = ScrollBarVisibility.Never,

                    };
                    localListView.ItemSelected += PodcastGroupListView_ItemSelected;
                    localListView.ItemTapped += CommonListView_ItemTapped;
                    PodcastGroupsLayout.Children.Add(localListView);

                    if (loadedListViewCount > 2)
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Appends one ListView per group to PodcastGroupsLayout, each bound to a one-element list
        /// holding that group, so every group becomes its own 150 by 80 tile with its own
        /// selection. This method does not clear the layout itself; its callers do that first. A
        /// null list adds nothing.
        /// </summary>
        private void CreateListViewsWithFastImage(IList<PodcastGroupItemViewModel> podcastGroupsList)
        {
            if (podcastGroupsList != null)
            {
                var loadedListViewCount = 0;
                foreach (var podcastGroup in podcastGroupsList)
                {
                    DataTemplate dataTemplate = new DataTemplate(() =>
                    {
                        StackLayout layout = new StackLayout();
                        FFImageLoading.Svg.Forms.SvgCachedImage svgCacheImage = new FFImageLoading.Svg.Forms.SvgCachedImage
                        {
                            HeightRequest = 40,
                            WidthRequest = 40
                        };
                        // Binds the image source to the group's ThumbnailUri. SetDynamicResource
                        // keeps the style following later changes to the ControlIconStyle resource
                        // instead of copying it once.
                        svgCacheImage.SetBinding(FFImageLoading.Forms.CachedImage.SourceProperty, "ThumbnailUri");
                        svgCacheImage.SetDynamicResource(StyleProperty, "ControlIconStyle");
                        Label label = GetLabel();
                        layout.Children.Add(svgCacheImage);
                        layout.Children.Add(label);

                        return new ViewCell { View = layout };
                    });

                    // Each tile shares the same selection and tap handlers, so sender is the only
                    // way those handlers know which list fired.
                    ListView localListView = new ListView(ListViewCachingStrategy.RecycleElement)
                    {
                        HasUnevenRows = true,
                        ItemTemplate = dataTemplate,
                        WidthRequest = 150,
                        HeightRequest = 80,
                        SeparatorVisibility = SeparatorVisibility.None,
                        VerticalScrollBarVisibility = ScrollBarVisibility.Never,
                        HorizontalScrollBarVisibility = ScrollBarVisibility.Never,
                        ItemsSource = new List<PodcastGroupItemViewModel> { podcastGroup }
                    };
                    localListView.ItemSelected += PodcastGroupListView_ItemSelected;
                    localListView.ItemTapped += CommonListView_ItemTapped;


                    PodcastGroupsLayout.Children.Add(localListView);

                    if (loadedListViewCount > 2)
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Builds a label bound to the group's Name and styled through the PageLabelStyle dynamic
        /// resource. A new label is made for each cell because a view can have only one parent.
        /// </summary>
        private Label GetLabel()
        {
            var label = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
            };
            label.SetBinding(Label.TextProperty, nameof(PodcastGroupItemViewModel.Name));
            label.SetDynamicResource(StyleProperty, "PageLabelStyle");
            return label;
        }

        /// <summary>
        /// Clearing the selection lets the same tile be picked again; setting it to null raises
        /// ItemSelected once more with a null item, which the null check drops.
        /// </summary>
        private async void PodcastGroupListView_ItemSelected(object sender, SelectedItemChangedEventArgs args)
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
                        // Groups with children open another group list for their subgroups, while
                        // leaf groups open the podcast list.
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
                        // This callback asks before leading to the plans page; declining leaves
                        // the user on the home screen.
                        if (await DisplayAlert("Спасибо за проявленный интерес",
                                               "На создание и поддержку приложения мы тратим большое количество ресурсов. Мы будем признательны, если Вы поддержите проект Здесь и Сейчас и оформите платную подписку. Выберите подписку и получите доступ ко всем медитациям.",
                                               "Выбрать", "Не сейчас"))
                        {
                            await Navigation.PushAsync(new SubscriptionPlansListPage());
                        }
                    },
                    async () =>
                    {
                        // The third callback goes straight to the plans page without a prompt.
                        await Navigation.PushAsync(new SubscriptionPlansListPage());
                    });
            }
        }

        /// <summary>
        /// Uses the same selection clearing and three-callback subscription check as the group
        /// handler, but the first callback opens the chosen podcast's page.
        /// </summary>
        private async void NewPodcastsView_OnItemSelected(object sender, SelectedItemChangedEventArgs args)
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
                        if (await DisplayAlert("Спасибо за проявленный интерес",
                                               "На создание и поддержку приложения мы тратим большое количество ресурсов. Мы будем признательны, если Вы поддержите проект Здесь и Сейчас и оформите платную подписку. Выберите подписку и получите доступ ко всем медитациям.",
                                               "Выбрать", "Не сейчас"))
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

        /// <summary>
        /// Each of these click handlers pushes a fresh instance of its page on every click.
        /// </summary>
        private async void Favorites_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new UserFavoritesListPage());
        }

        private async void Achievements_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new AchievementsPage());
        }

        private async void Profile_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new ProfilePage());
        }

        private async void Settings_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new SettingsPage());
        }

        private async void About_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new AboutPage());
        }

        /// <summary>
        /// Tapping an item that is already selected raises no ItemSelected, so clearing the
        /// selection here keeps a tile from staying highlighted.
        /// </summary>
        private void CommonListView_ItemTapped(object sender, ItemTappedEventArgs e)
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
