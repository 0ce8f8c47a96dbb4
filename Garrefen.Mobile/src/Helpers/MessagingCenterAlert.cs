/*
 * Carries an alert's title, message and cancel-button text plus an OnCompleted callback; the class
 * itself only stores these values.
 */
using System;

namespace Garrefen.Mobile.Helpers
{
    public class MessagingCenterAlert
    {
        /// <summary>
        /// Has no effect.
        /// </summary>
        public static void Init()
        {
        }

        public string Title { get; set; }
        public string Message { get; set; }
        public string Cancel { get; set; }
        public Action OnCompleted { get; set; }
    }
}
