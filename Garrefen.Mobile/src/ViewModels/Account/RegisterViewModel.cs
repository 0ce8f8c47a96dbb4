/*
 * Drives the registration page: bound fields collect a name, an email used as the username and a
 * password, and two agreement flags gate the register command. The other commands push the terms
 * and privacy pages or go back. Registration runs a chain of checks (network, non-empty trimmed
 * fields, email pattern, password rules), and each failed check stops with a status message before
 * the account service is called. On success it saves a time zone setting for Settings.UserId,
 * switches to the main navigation stack and pushes a welcome page. IsBusy is the shared state: it
 * blocks re-entry and, through OnIsBusyChanged, disables every command while work is pending.
 */
using Garrefen.Dto.Entity;
using Garrefen.Mobile.Helpers;
using Garrefen.Mobile.Model;
using Garrefen.Mobile.Services;
using Garrefen.Mobile.Views;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Garrefen.Mobile.ViewModels.Account
{
    public class RegisterViewModel : BaseViewModel
    {
        /// <summary>
        /// One service instance lives as long as the view model and performs the registration call.
        /// </summary>
        private readonly AccountService _accountService = new AccountService();

        private string _name;
        public string Name
        {
            get => _name;
            set
            {
                // Each input setter refreshes RegisterCommand so bound buttons re-query
                // CanExecute, which depends on IsBusy and both agreement flags.
                SetProperty(ref _name, value);
                (RegisterCommand as Command)?.ChangeCanExecute();
            }
        }

        private string _username;
        public string Username
        {
            get => _username;
            set
            {
                SetProperty(ref _username, value);
                (RegisterCommand as Command)?.ChangeCanExecute();
            }
        }

        private string _password;
        public string Password
        {
            get => _password;
            set
            {
                SetProperty(ref _password, value);
                (RegisterCommand as Command)?.ChangeCanExecute();
            }
        }

        private bool _rememberMe;
        /// <summary>
        /// Stored only. Unlike the other inputs it doesn't refresh RegisterCommand, because
        /// CanExecuteRegisterCommand doesn't read it.
        /// </summary>
        public bool RememberMe
        {
            get => _rememberMe;
            set => SetProperty(ref _rememberMe, value);
        }

        private bool _termsOfServiceAgree;
        public bool TermsOfServiceAgree
        {
            get => _termsOfServiceAgree;
            set
            {
                SetProperty(ref _termsOfServiceAgree, value);
                (RegisterCommand as Command)?.ChangeCanExecute();
            }
        }

        private bool _privacyPolicyAgree;
        public bool PrivacyPolicyAgree
        {
            get => _privacyPolicyAgree;
            set
            {
                SetProperty(ref _privacyPolicyAgree, value);
                (RegisterCommand as Command)?.ChangeCanExecute();
            }
        }

        private string _status;
        public string Status
        {
            get => _status;
            // IsStatusVisible is computed from _status, so its change is raised here whenever
            // Status actually changes.
            set => SetProperty(ref _status, value, onChanged: () => OnPropertyChanged(nameof(IsStatusVisible)));
        }

        /// <summary>
        /// A null or whitespace-only status counts as hidden.
        /// </summary>
        public bool IsStatusVisible => !string.IsNullOrWhiteSpace(_status);

        private Color _statusColor = Color.Default;
        public Color StatusColor
        {
            get => _statusColor;
            set => SetProperty(ref _statusColor, value);
        }

        public ICommand RegisterCommand { get; }
        public ICommand ReturnCommand { get; }
        public ICommand ShowTermsOfUseCommand { get; }
        public ICommand ShowPrivacyPolicyCommand { get; }

        /// <summary>
        /// Every command's CanExecute reads IsBusy, so all four are re-queried here when the busy
        /// state changes.
        /// </summary>
        protected override void OnIsBusyChanged()
        {
            (RegisterCommand as Command)?.ChangeCanExecute();
            (ReturnCommand as Command)?.ChangeCanExecute();
            (ShowTermsOfUseCommand as Command)?.ChangeCanExecute();
            (ShowPrivacyPolicyCommand as Command)?.ChangeCanExecute();
        }

        #region Methods   

        public RegisterViewModel()
        {
            Title = "Регистрация";
            RegisterCommand = new Command(
                execute: async () => await ExecuteRegisterCommandAsync(),
                canExecute: () => CanExecuteRegisterCommand());

            ReturnCommand = new Command(
                execute: async () => await ExecuteReturnCommandAsync(),
                canExecute: () => CanExecuteReturnCommand());

            // The terms and privacy pages can be opened whatever the agreement state; only busy
            // state blocks them.
            ShowTermsOfUseCommand = new Command(
                execute: async () => await ExecuteShowTermsOfUseCommand(),
                canExecute: () => !IsBusy);

            ShowPrivacyPolicyCommand = new Command(
                execute: async () => await ExecuteShowPrivacyPolicyCommand(),
                canExecute: () => !IsBusy);
        }

        /// <summary>
        /// Both agreement boxes must be ticked. Field contents aren't checked here, only when the
        /// command runs.
        /// </summary>
        private bool CanExecuteRegisterCommand()
            => !IsBusy && TermsOfServiceAgree && PrivacyPolicyAgree;

        /// <summary>
        /// Returns false for null and when any match exceeds its 250 ms timeout. The rule depends
        /// on the alphabets present. Cyrillic and Latin together need only 6+ characters. Cyrillic
        /// alone needs 6+ characters, a digit and no whitespace. Otherwise it needs a digit, a
        /// Latin letter and no whitespace. For example, "abc123" and "пароль1" pass, "abcdef" fails
        /// for lacking a digit, and "123456" fails for lacking a letter.
        /// </summary>
        private bool ValidatePassword(string password)
        {
            if (password == null)
            {
                return false;
            }

            bool isValid = false;

            try
            {
                bool isRu = (Regex.IsMatch(password, @"[абвгдеёжзийклмнопрстуфхцчшщъыьэюяАБВГДЕЁЖЗИЙКЛМНОПРСТУФХЦЧШЩЪЫЬЭЮЯ]", RegexOptions.None, TimeSpan.FromMilliseconds(250)));
                bool isEn = (Regex.IsMatch(password, @"[A-Za-z]", RegexOptions.None, TimeSpan.FromMilliseconds(250)));

                // The mixed branch skips the digit and whitespace checks, so "abc пар" (7
                // characters, with a space) passes.
                if (isRu && isEn)
                {
                    // если есть и англ и рус
                    string pattern = @"(?=^.{6,}$).*$";
                    isValid = Regex.IsMatch(password, pattern, RegexOptions.None, TimeSpan.FromMilliseconds(250));
                }
                else if (isRu && !isEn)
                {
                    // только русский
                    string pattern = @"(?=^.{6,}$)(?=.*\d)(?=.*[абвгдеёжзийклмнопрстуфхцчшщъыьэюяАБВГДЕЁЖЗИЙКЛМНОПРСТУФХЦЧШЩЪЫЬЭЮЯ])(?!.*\s).*$";
                    isValid = Regex.IsMatch(password, pattern, RegexOptions.None, TimeSpan.FromMilliseconds(250));
                }
                else
                {
                    //только англ и т.д..
                    string pattern = @"(?=^.{6,}$)(?=.*\d)(?=.*[a-zA-Z])(?!.*\s).*$";
                    isValid = Regex.IsMatch(password, pattern, RegexOptions.None, TimeSpan.FromMilliseconds(250));
                }
            }
            catch (RegexMatchTimeoutException) // повинен спрацювати, якщо трапиться переповнення звязана з міліттями які вказали вище
            {
                // Do Nothing
            }
            
            return isValid;
        }

        /// <summary>
        /// A stricter variant. It needs 8+ characters, a digit, both a lower-case and an upper-case
        /// letter of the detected alphabet, one of the listed symbols and no whitespace. Any
        /// password mixing Cyrillic and Latin is accepted outright.
        /// </summary>
        private bool ValidatePassword_old(string password)
        {
            if (password == null) 
            {
                return false;
            }

            bool isValid = false;

            try
            {
                bool isRu = (Regex.IsMatch(password, @"[абвгдеёжзийклмнопрстуфхцчшщъыьэюяАБВГДЕЁЖЗИЙКЛМНОПРСТУФХЦЧШЩЪЫЬЭЮЯ]", RegexOptions.None, TimeSpan.FromMilliseconds(250)));
                bool isEn = (Regex.IsMatch(password, @"[A-Za-z]", RegexOptions.None, TimeSpan.FromMilliseconds(250)));

                if (isRu && isEn)
                {
                    // если есть и англ и рус
                    isValid = true;
                }
                else if (isRu && !isEn)
                {
                    // только русский
                    string pattern = @"(?=^.{8,}$)(?=.*\d)(?=.*[абвгдеёжзийклмнопрстуфхцчшщъыьэюя])(?=.*[АБВГДЕЁЖЗИЙКЛМНОПРСТУФХЦЧШЩЪЫЬЭЮЯ])(?=.*[!@#$%^&*()_+}{\"":; '?/>.<,])(?!.*\s).*$";
                    isValid = Regex.IsMatch(password, pattern, RegexOptions.None, TimeSpan.FromMilliseconds(250));
                }
                else
                {
                    //только англ и т.д..
                    string pattern = @"(?=^.{8,}$)(?=.*\d)(?=.*[a-z])(?=.*[A-Z])(?=.*[!@#$%^&*()_+}{\"":; '?/>.<,])(?!.*\s).*$";
                    isValid = Regex.IsMatch(password, pattern, RegexOptions.None, TimeSpan.FromMilliseconds(250));
                }
            }
            catch (RegexMatchTimeoutException) // повинен спрацювати, якщо трапиться переповнення звязана з міліттями які вказали вище
            {
                // Do Nothing
            }

            return isValid;
        }

        private bool ValidateEmail(string email)
        {
            if (email == null)
            {
                return false;
            }

            bool isValid = false;

            try
            {
                isValid = Regex.IsMatch(email,
                     @"^(?("")("".+?(?<!\\)""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-0-9a-z]*[0-9a-z]*\.)+[a-z0-9][\-a-z0-9]{0,22}[a-z0-9]))$",
                    RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250));
            }
            catch (RegexMatchTimeoutException) // повинен спрацювати, якщо трапиться переповнення звязана з міліттями які вказали вище
            {
                // Do Nothing
            }

            return isValid;
        }

        private bool CanExecuteReturnCommand()
            => !IsBusy;

        private async System.Threading.Tasks.Task ExecuteRegisterCommandAsync()
        {
            // Rejects a second run while one is in progress, even if the command is invoked
            // without checking CanExecute.
            if (IsBusy)
            {
                return;
            }

            try
            {
                IsBusy = true;
                SetStatus("Выполняется регистрация...");

                // Only full internet access proceeds; any other NetworkAccess value stops with a
                // warning.
                if (Connectivity.NetworkAccess != NetworkAccess.Internet) // немає інтернетз
                {
                    SetStatus("Интернет не доступен.", Color.Orange);
                    return;
                }

                // Inputs are trimmed first. Whitespace-only fields therefore count as empty, and
                // the trimmed values, not the raw ones, are validated and sent, including the
                // password.
                var name = CleanText(Name);
                if (string.IsNullOrWhiteSpace(name))
                {
                    SetStatus("Пожалуйста задайте ваше имя", Settings.RedColor);
                    return;
                }

                var usernameClean = CleanText(Username);
                if (string.IsNullOrWhiteSpace(usernameClean))
                {
                    SetStatus("Пожалуйста введите ваш email адрес", Settings.RedColor);
                    return;
                }

                if (!ValidateEmail(usernameClean))
                {
                    SetStatus("Пожалуйста введите правильный email адрес", Settings.RedColor);
                    return;
                }

                var passwordClean = CleanText(Password);
                if (string.IsNullOrWhiteSpace(passwordClean))
                {
                    SetStatus("Пожалуйста задайте ваш пароль", Settings.RedColor);
                    return;
                }

                if (!ValidatePassword(passwordClean))
                {
                    SetStatus("Пароль должен быть минимум 6 символов в длинну, содержать минимум одну цифру и одну букву", Settings.RedColor);
                    return;
                }

                // The service is called only after every local check passes. A failed result shows
                // its Message in the status.
                CustomResult<string> result = await _accountService.RegisterAsync(name, usernameClean, passwordClean);
                if (result.IsSuccess)
                {
                    SetStatus("Успешная регистрация.", Color.Green);

                    // Offset.Hours keeps only whole hours: a +05:30 zone saves "5" and a -03:30
                    // zone saves "-3".
                    List<UserSettingDto> settings = new List<UserSettingDto>();
                    settings.Add(new UserSettingDto
                    {
                        Name = "TimeZoneOffset",
                        Value = DateTimeOffset.Now.Offset.Hours.ToString()
                    });

                    var userSettingService = new UserSettingService();
                    await userSettingService.SaveUserSettingsAsync(Settings.UserId, settings);

                    // The welcome page is pushed after the stack switch, onto whatever MainPage is
                    // current once the switch completes.
                    await NavigationHelper.SwitchNavigationStackAsync(NavigationStackType.Main, true);

                    await Application.Current.MainPage.Navigation.PushAsync(new WelcomeBannerPage());
                    // Returning here still runs finally, so IsBusy is also cleared after a
                    // successful registration.
                    return;
                }
                else
                {
                    SetStatus("Ошибка регистрации: " + result.Message, Settings.RedColor);
                }
            }
            catch (Exception ex)
            {
                // Any exception replaces the status with a generic failure message. This includes
                // one thrown by the settings save or navigation after a successful registration.
                ExceptionHandler(ex, "An error occurred while register.", showAlert: false);
                SetStatus("Ошибка при регистрации.", Color.Red);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Returns null for null input, which the callers' IsNullOrWhiteSpace checks treat as
        /// empty.
        /// </summary>
        private string CleanText(string text)
        {
            return text?.Trim();
        }

        /// <summary>
        /// назад
        /// </summary>
        private async System.Threading.Tasks.Task ExecuteReturnCommandAsync() 
        {
            try
            {
                await Application.Current.MainPage.Navigation.PopAsync();
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Открыть условия использования
        /// </summary>
        private async System.Threading.Tasks.Task ExecuteShowTermsOfUseCommand()
        {
            try
            {
                await Application.Current.MainPage.Navigation.PushAsync(new Views.Account.TermsOfUsePage());
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Открыть политику конфиденциальности
        /// </summary>
        private async System.Threading.Tasks.Task ExecuteShowPrivacyPolicyCommand()
        {
            try
            {
                await Application.Current.MainPage.Navigation.PushAsync(new Views.Account.PrivacyPolicyPage());
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Both arguments are optional. SetStatus() clears the text, which hides the status, and
        /// resets the color to Color.Default.
        /// </summary>
        public void SetStatus(string status = null, Color? statusColor = null)
        {
            Status = status;
            StatusColor = statusColor ?? Color.Default;
        }

        #endregion
    }
}
