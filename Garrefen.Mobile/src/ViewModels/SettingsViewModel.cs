/*
 * Mirrors three server-side user settings: the meditation reminder flag, its hours, and e-mail
 * opt-out. Loading reads each by name with its own request. Saving sends all three in one call,
 * then copies the reminder values into local Settings and reschedules the reminder notification.
 * The keys come from nameof on UserSettingNames members, so renaming a member changes the name
 * stored on the server.
 */
using Garrefen.Dto.Entity;
using Garrefen.Mobile.Helpers;
using Garrefen.Mobile.Services;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Garrefen.Mobile.ViewModels
{
    /// <summary>
    /// The user's meditation reminder and e-mail settings; saving reschedules the reminders.
    /// </summary>
    public class SettingsViewModel : BaseViewModel
    {
        private readonly UserSettingService _userSettingService = new UserSettingService();

        private bool _meditateReminder;
        public bool MeditateReminder
        {
            get => _meditateReminder;
            set => SetProperty(ref _meditateReminder, value);
        }

        private string _meditateReminderHours;
        public string MeditateReminderHours
        {
            get => _meditateReminderHours;
            set => SetProperty(ref _meditateReminderHours, value);
        }

        private bool _emailOptOut;
        public bool EmailOptOut
        {
            get => _emailOptOut;
            set => SetProperty(ref _emailOptOut, value);
        }

        private string _status;
        public string Status
        {
            get => _status;
            set => SetProperty(ref _status, value);
        }

        public ICommand LoadSettingsCommand { get; }
        public ICommand SaveSettingsCommand { get; }

        public SettingsViewModel()
        {
            Title = "Настройки";
            LoadSettingsCommand = new Command(async () => await ExecuteLoadSettingsCommandAsync());
            SaveSettingsCommand = new Command(async () => await ExecuteSaveSettingsCommandAsync());
        }

        private async Task ExecuteLoadSettingsCommandAsync()
        {
            var userId = Settings.UserId;
            // The three requests run one after another outside any try. If one throws, the fields
            // after it keep their old values and the exception leaves the command.
            MeditateReminder = await _userSettingService.GetBooleanValueAsync(userId, nameof(UserSettingNames.MeditateReminder));
            MeditateReminderHours = await _userSettingService.GetStringValueAsync(userId, nameof(UserSettingNames.MeditateReminderHours));
            EmailOptOut = await _userSettingService.GetBooleanValueAsync(userId, nameof(UserSettingNames.EmailOptOut));
        }

        private async Task ExecuteSaveSettingsCommandAsync()
        {
            try
            {
                // Booleans go out as bool.ToString(), so "True" or "False". The hours string goes
                // out as it stands, null included.
                var settings = new List<UserSettingDto>
                {
                    new UserSettingDto { Name = nameof(UserSettingNames.MeditateReminder), Value = MeditateReminder.ToString() },
                    new UserSettingDto { Name = nameof(UserSettingNames.MeditateReminderHours), Value = MeditateReminderHours },
                    new UserSettingDto { Name = nameof(UserSettingNames.EmailOptOut), Value = EmailOptOut.ToString() },
                };
                await _userSettingService.SaveUserSettingsAsync(Settings.UserId, settings);

                // Only the reminder values are kept locally, and only after the server call
                // returns. A failed save leaves them and the scheduled reminder unchanged.
                Settings.MeditateReminder = MeditateReminder;
                Settings.MeditateReminderHours = MeditateReminderHours;
                NotificationsHelper.ShowGarrefennReminderOnTime();
                Status = "Настройки сохранены.";
            }
            catch (Exception ex)
            {
                ExceptionHandler(ex, "Не удалось сохранить настройки.", showAlert: false);
                Status = "Не удалось сохранить настройки.";
            }
        }
    }
}
