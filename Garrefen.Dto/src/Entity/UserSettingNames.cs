/*
 * Enumerates the kinds of user setting, numbered from 0.
 */
namespace Garrefen.Dto.Entity
{
    public enum UserSettingNames
    {
        MeditateReminder = 0,
        MeditateReminderHours = 1,
        EmailOptOut = 2,
        TimeZoneOffset = 3,
    }
}
