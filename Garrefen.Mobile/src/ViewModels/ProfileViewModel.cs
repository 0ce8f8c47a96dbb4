/*
 * Backs the profile page: loading fetches the user by the stored id and refreshes the subscription
 * text, which is read from Settings. The remaining commands open the store's subscription
 * management, the plans or expiry banner, the password URL, the share request, or logout. Logout
 * signs out through UserManager, switches to the login navigation stack and then pops to root.
 */
using Garrefen.Mobile.Helpers;
using Garrefen.Mobile.Services;
using Garrefen.Mobile.Views;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Garrefen.Mobile.ViewModels
{
    /// <summary>
    /// The signed-in user, their subscription and the account actions.
    /// </summary>
    public class ProfileViewModel : BaseViewModel
    {
        private readonly UserService _userService = new UserService();

        private string _name;
        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        private string _email;
        public string Email
        {
            get => _email;
            set => SetProperty(ref _email, value);
        }

        /// <summary>
        /// Read from Settings on every get. Bound views refresh it only when loading raises the
        /// notification below.
        /// </summary>
        public string SubscriptionDescription => Settings.SubscriptionPlanDescription ?? "Подписка не оформлена";

        public ICommand LoadProfileCommand { get; }
        public ICommand ManageSubscriptionCommand { get; }
        public ICommand SubscriptionPlansCommand { get; }
        public ICommand ChangePasswordCommand { get; }
        public ICommand ShareCommand { get; }
        public ICommand LogoutCommand { get; }

        public ProfileViewModel()
        {
            Title = "Профиль";
            LoadProfileCommand = new Command(async () => await ExecuteLoadProfileCommandAsync());
            ManageSubscriptionCommand = new Command(async () => await AppStoreHelper.OpenCurrentStoreSubscription());
            SubscriptionPlansCommand = new Command(async () => await ExecuteSubscriptionPlansCommandAsync());
            ChangePasswordCommand = new Command(async () => await XamarinHelper.OpenBrowserAsync(Settings.ChangePasswordUrl));
            ShareCommand = new Command(async () => await CampaignHelper.ShareWithFriendRequest());
            LogoutCommand = new Command(async () => await ExecuteLogoutCommandAsync());
        }

        private async Task ExecuteLoadProfileCommandAsync()
        {
            var user = await _userService.GetItemAsync(Settings.UserId);
            // A null user blanks both fields rather than failing.
            Name = user?.Name;
            Email = user?.Email;
            // Raised on every load, since a subscription change elsewhere does not notify this
            // model.
            OnPropertyChanged(nameof(SubscriptionDescription));
        }

        /// <summary>
        /// An expired subscription gets the banner that says so; otherwise the plans list.
        /// </summary>
        private async Task ExecuteSubscriptionPlansCommandAsync()
        {
            // An expired subscription takes precedence. The cast gives both branches the common
            // type Page.
            Page page = Settings.SubscriptionExpired ? (Page)new ExpirationBannerPage() : new SubscriptionPlansListPage();
            await Application.Current.MainPage.Navigation.PushAsync(page);
        }

        private async Task ExecuteLogoutCommandAsync()
        {
            // Sign-out finishes before the stack switch. The pop then runs on whatever MainPage is
            // after SwitchNavigationStack.
            await UserManager.LogoutAsync();
            NavigationHelper.SwitchNavigationStack(NavigationStackType.Login);
            await Application.Current.MainPage.Navigation.PopToRootAsync();
        }
    }
}
