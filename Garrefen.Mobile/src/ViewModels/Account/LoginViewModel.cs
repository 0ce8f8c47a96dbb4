/*
 * Drives a sign-in form bound to Username, Password and a coloured status line. Both login
 * commands follow one path: return if already busy, set IsBusy, show progress text, call
 * AccountService, then either clear the status and switch to the main stack or show the failure
 * message. OnIsBusyChanged makes bound buttons re-query CanExecute whenever IsBusy flips.
 */
using Garrefen.Mobile.Helpers;
using Garrefen.Mobile.Model;
using Garrefen.Mobile.Services;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Garrefen.Mobile.ViewModels.Account
{
    /// <summary>
    /// Sign-in form: e-mail and password or a social account; success switches to the main stack.
    /// </summary>
    public class LoginViewModel : BaseViewModel
    {
        private readonly AccountService _accountService = new AccountService();

        private string _username;
        public string Username
        {
            get => _username;
            set => SetProperty(ref _username, value);
        }

        private string _password;
        public string Password
        {
            get => _password;
            set => SetProperty(ref _password, value);
        }

        private string _status;
        public string Status
        {
            get => _status;
            // IsStatusVisible is computed from _status, so it has to be re-announced whenever
            // Status changes, or a bound label would keep its old visibility.
            set => SetProperty(ref _status, value, onChanged: () => OnPropertyChanged(nameof(IsStatusVisible)));
        }

        public bool IsStatusVisible => !string.IsNullOrWhiteSpace(_status);

        private Color _statusColor = Color.Default;
        public Color StatusColor
        {
            get => _statusColor;
            set => SetProperty(ref _statusColor, value);
        }

        public ICommand LoginCommand { get; }
        public ICommand SocialLoginCommand { get; }
        public ICommand RegisterCommand { get; }
        public ICommand ForgotPasswordCommand { get; }

        /// <summary>
        /// Without ChangeCanExecute the canExecute lambdas are not asked again, and the buttons
        /// would stay enabled while a login runs.
        /// </summary>
        protected override void OnIsBusyChanged()
        {
            (LoginCommand as Command)?.ChangeCanExecute();
            (SocialLoginCommand as Command)?.ChangeCanExecute();
        }

        public LoginViewModel()
        {
            Title = "Вход";
            LoginCommand = new Command(
                execute: async () => await ExecuteLoginCommandAsync(),
                canExecute: () => !IsBusy);

            SocialLoginCommand = new Command<string>(
                execute: async scheme => await ExecuteSocialLoginCommandAsync(scheme),
                canExecute: scheme => !IsBusy);

            // Uses MainPage's Navigation, and Xamarin.Forms supports PushAsync there only while
            // MainPage is a NavigationPage.
            RegisterCommand = new Command(async () => await Application.Current.MainPage.Navigation.PushAsync(new Views.Account.RegisterPage()));

            ForgotPasswordCommand = new Command(async () => await XamarinHelper.OpenBrowserAsync(Settings.ForgotPasswordUrl));
        }

        private async Task ExecuteLoginCommandAsync()
        {
            // The IsBusy check repeats canExecute because Execute can be called directly without
            // consulting CanExecute, and a second tap could otherwise start a parallel login.
            if (IsBusy)
            {
                return;
            }

            try
            {
                IsBusy = true;
                SetStatus("Выполняется вход...");

                // The network is checked after IsBusy is set, and the finally block still clears
                // IsBusy on this early return.
                if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                {
                    SetStatus("Интернет не доступен.", Color.Orange);
                    return;
                }

                // Only the e-mail is trimmed. The password is sent exactly as typed, so leading or
                // trailing spaces count.
                var username = Username?.Trim();
                if (string.IsNullOrWhiteSpace(username))
                {
                    SetStatus("Пожалуйста введите ваш email адрес", Settings.RedColor);
                    return;
                }

                if (string.IsNullOrWhiteSpace(Password))
                {
                    SetStatus("Пожалуйста задайте ваш пароль", Settings.RedColor);
                    return;
                }

                CustomResult<string> result = await _accountService.LoginAsync(username, Password);
                if (result.IsSuccess)
                {
                    SetStatus();
                    await NavigationHelper.SwitchNavigationStackAsync(NavigationStackType.Main, true);
                }
                else
                {
                    SetStatus("Ошибка входа: " + result.Message, Settings.RedColor);
                }
            }
            catch (Exception ex)
            {
                // showAlert is false because the status line already tells the user, so the
                // exception is only logged.
                ExceptionHandler(ex, "An error occurred while login.", showAlert: false);
                SetStatus("Ошибка при входе.", Color.Red);
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async Task ExecuteSocialLoginCommandAsync(string scheme)
        {
            if (IsBusy)
            {
                return;
            }

            // Only finally guards this path. IsBusy is reset, but any exception from
            // SocialLoginAsync or the stack switch leaves the method.
            try
            {
                IsBusy = true;
                SetStatus("Выполняется вход...");

                var result = await _accountService.SocialLoginAsync(scheme);
                if (result.IsSuccess)
                {
                    SetStatus();
                    await NavigationHelper.SwitchNavigationStackAsync(NavigationStackType.Main, true);
                }
                else
                {
                    SetStatus(result.Message, Settings.RedColor);
                }
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Called with no arguments, it clears the text, which hides the status line, and resets
        /// the colour to Color.Default.
        /// </summary>
        public void SetStatus(string status = null, Color? statusColor = null)
        {
            Status = status;
            StatusColor = statusColor ?? Color.Default;
        }
    }
}
