/*
 * Holds the key name for a local notification's id.
 */
namespace Garrefen.Mobile.Interfaces
{
    public static class LocalNotificationConstants
    {
        public const string LocalNotificationKey = "NotificationId";
    }
}
