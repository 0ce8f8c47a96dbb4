/*
 * Schedules local notifications through the platform ILocalNotificationsHelper obtained from
 * DependencyService. One-off alerts for an unfinished session and for subscription states are
 * shown a few seconds after the call, while meditation reminders are scheduled at user-chosen
 * times of day. InitReminderNotificationsAsync loads the reminder switch and hours into Settings,
 * from the user's stored settings or from defaults, and then calls ShowGarrefennReminderOnTime.
 * That method cancels the ids it stored on its previous run in
 * Settings.MeditateReminderNotificationIds, schedules one notification per configured time, and
 * stores the new ids for the next run.
 */
using System;
using System.Collections.Generic;
using Garrefen.Mobile.Interfaces;
using Garrefen.Mobile.Services;
using Xamarin.Forms;

namespace Garrefen.Mobile.Helpers
{
    public class NotificationsHelper
    {
        /// <summary>
        /// Scheduled reminders take ids of this base plus the hour, e.g. 100 + 21 = 121, which for
        /// hours 0 to 23 stays apart from the one-off ids 2, 3 and 4.
        /// </summary>
        public const int ReminderNotificationId = 100;
        public const int NotFinishedNotificationId = 2;
        public const int SubscriptionExpiredNotificationId = 3;
        public const int SubscriptionInGraceNotificationId = 4;
        /// <summary>
        /// Delay in seconds before each one-off alert fires.
        /// </summary>
        static int _waitTime = 5;

        /// <summary>
        /// Fixed text for the immediate reminder; scheduled reminders draw from ReminderMessages
        /// instead.
        /// </summary>
        public static string ReminderMessage = "Пришло время осознанного медитирования...";

        /// <summary>
        /// Pool from which GenerateReminderMessage picks one entry at random for each scheduled
        /// reminder.
        /// </summary>
        public static string[] ReminderMessages = new string[]
        {
            "Пришло время осознанного медитирования...",
            "Сделайте несколько глубоких вдохов и выдохов",
            "Будьте счастливы в этом моменте",
            "У Вас есть 10 минут на медитацию?",
            "Вы здесь и сейчас. Вы живёте настоящим",
            "Вдох и расслабление, вдох и спокойствие",
            "Осознанность = жизнь здесь и сейчас",
            "Жизнь происходит здесь и сейчас.",
            "Время для счастья - здесь и сейчас",
            "Медитация успокаивает шум мыслей",
            "У Вас есть время для медитации?",
            "Жизнь пульсирует в каждом моменте",
            "Медитация помогает снизить боль",
            "Точка опоры - здесь и сейчас",
            "Почувствуйте вкус каждого момента",
            "Оформив подписку, Вы получите доступ к 150+ медитациям и подкастам",
            "Оформите подписку на приложение со скидкой до 50%",
            "Возьмите паузу осознанности",
            "Медитация - гигиена сознания",
            "Практика осознанности в работе повышает стрессоустойчивость",
            "Медитация – это время очищения и расслабления сознания",
            "Медитации Здесь и Сейчас помогут Вам снизить стресс и тревогу",
            "Медитация осознанности = эмоциональная саморегуляция",
            "Возьмите паузу осознанности и расслабления",
            "Медитация – это акт проявления заботы к себе",
            "Живите от момента к моменту, кривая жизни выведет",
            "Давайте дружить в Instagram! @calm_app_example",
            "Медитации Здесь и Сейчас помогут Вам снять напряжение и боль",
            "Тревожность = попытка решить всё сразу. Возьмите паузу",
            "Здесь и сейчас, единственный момент наполненный жизнью",
            "У вас есть время взять паузу на медитацию?",
            "Здесь и Сейчас – новые подкасты и медитации еженедельно",
            "Наши медитации для сна помогут Вам улучшить сон",
            "Здесь и Сейчас = фитнесс для мозга",
            "Оформите годовую подписку и получите скидку 50%",
            "Наши мысли - это всего лишь интерпретации событий",
            "Оформите подписку на 3 месяца и получите скидку 30%",
            "Осознанность помогает сойти с автопилота мыслей и действий",
            "Практика осознанности помогает снизить тревогу",
            "Медитация поможет Вам повысить стрессоустойчивость",
            "За что Вы благодарны жизни сегодня?",
            "Медитируя осознанно, мы тренируем мышцу внимания",
            "Засыпайте легко с медитациями для сна Здесь и Сейчас",
            "Если Вам нужно снять стресс, медитация поможет это сделать",
            "Осознанные медитации – это тренировка сознания жить здесь и сейчас",
            "Сойдите с автопилота при помощи практики осознанности",
            "Практика осознанности = это фитнес сознания",
            "Осознанность — это гигиена сознания и защита от депрессии"
        };

        /// <summary>
        /// Texts for the three one-off alerts below.
        /// </summary>
        static string NotFinishedMessage = "Вы не завершили сеанс медитации. Нажмите чтобы продолжить...";
        static string SubscriptionExpiredMessage = "Срок вашей подписки закончился.";
        static string SubscriptionInGraceMessage = "Срок вашей подписки заканчивается.";

        /// <summary>
        /// Уведомить о том, что медитация не завершена
        /// </summary>
        public static void ShowGarrefennNotFinished()
        {
            // Cancelling the id first replaces any still-pending alert of the same kind, so
            // repeated calls leave one pending alert rather than several.
            DependencyService.Get<ILocalNotificationsHelper>().Cancel(NotFinishedNotificationId);
            DependencyService.Get<ILocalNotificationsHelper>().SendOnTime(NotFinishedNotificationId, "Здесь и Сейчас", NotFinishedMessage, DateTime.Now.AddSeconds(_waitTime), false);
        }

        /// <summary>
        /// Уведомить о том, что подписка закончилась
        /// </summary>
        public static void ShowSubscriptionExpired()
        {
            DependencyService.Get<ILocalNotificationsHelper>().Cancel(SubscriptionExpiredNotificationId);
            DependencyService.Get<ILocalNotificationsHelper>().SendOnTime(SubscriptionExpiredNotificationId, "Здесь и Сейчас", SubscriptionExpiredMessage, DateTime.Now.AddSeconds(_waitTime), false);
        }

        /// <summary>
        /// Уведомить о том, что подписка заканчивается
        /// </summary>
        public static void ShowSubscriptionInGrace()
        {
            DependencyService.Get<ILocalNotificationsHelper>().Cancel(SubscriptionInGraceNotificationId);
            DependencyService.Get<ILocalNotificationsHelper>().SendOnTime(SubscriptionInGraceNotificationId, "Здесь и Сейчас", SubscriptionInGraceMessage, DateTime.Now.AddSeconds(_waitTime), false);
        }

        /// <summary>
        /// Напоминание о медитации
        /// </summary>
        public static void ShowGarrefennReminder()
        {
            DependencyService.Get<ILocalNotificationsHelper>().Cancel(ReminderNotificationId);
            // Shown at once with Send rather than scheduled, and always with the fixed
            // ReminderMessage.
            DependencyService.Get<ILocalNotificationsHelper>().Send(ReminderNotificationId, "Здесь и Сейчас", ReminderMessage);
        }
        public static string GenerateReminderMessage()
        {
            // Next(Length) returns 0 to Length - 1, so the index is always inside the array.
            Random rnd = new Random();
            return ReminderMessages[rnd.Next(ReminderMessages.Length)];
        }
        /// <summary>
        /// Being async void, it returns to the caller at its first await, and the caller cannot
        /// await it; reminders are rescheduled only after both settings are loaded.
        /// </summary>
        public static async void InitReminderNotificationsAsync()
        {
            // A positive UserId selects the user's stored settings; otherwise both values come
            // from the defaults.
            if (Settings.UserId > 0)
            {
                var userSettingService = DependencyService.Get<UserSettingService>();
                Settings.MeditateReminder = await userSettingService.GetBooleanValueAsync(Settings.UserId, "MeditateReminder");
                Settings.MeditateReminderHours = await userSettingService.GetStringValueAsync(Settings.UserId, "MeditateReminderHours");
                // A blank stored hours value falls back to the default hours, so scheduling below
                // still has times to use.
                if (String.IsNullOrWhiteSpace(Settings.MeditateReminderHours))
                    Settings.MeditateReminderHours = (string)Settings.DefaultValues["MeditateReminderHours"];
            }
            else
            {
                // These default entries must hold a bool and a string respectively, or the casts
                // throw.
                Settings.MeditateReminder = (bool)Settings.DefaultValues["MeditateReminder"];
                Settings.MeditateReminderHours = (string)Settings.DefaultValues["MeditateReminderHours"];
            }
            ShowGarrefennReminderOnTime();
        }
        public static void ShowGarrefennReminderOnTime()
        {
            // Any failure in cancelling or scheduling is swallowed, so a call never throws to its
            // caller.
            try
            {
                //Cancel old notifications
                if (!String.IsNullOrWhiteSpace(Settings.MeditateReminderNotificationIds))
                {
                    // Stored ids are separated by semicolons, e.g. "109;121" cancels ids 109 and
                    // 121.
                    var notificationIds = Settings.MeditateReminderNotificationIds.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (var notificationId in notificationIds)
                    {
                        try
                        {
                            int intId = 0;
                            // An id that fails to parse leaves intId at 0 and is skipped by the
                            // check below.
                            Int32.TryParse(notificationId, out intId);
                            if (intId > 0)
                                DependencyService.Get<ILocalNotificationsHelper>().Cancel(intId);
                        }
                        catch (Exception) { }
                    }
                    // The stored list is cleared once the cancel loop ends, before any new
                    // reminders are scheduled.
                    Settings.MeditateReminderNotificationIds = String.Empty;
                }
                // Reminders are scheduled only for a user with a positive id, the reminder switch
                // on and hours set; otherwise the cancel step above leaves none pending.
                if (Settings.UserId > 0 && Settings.MeditateReminder && !String.IsNullOrWhiteSpace(Settings.MeditateReminderHours))
                {
                    // Times may be separated by spaces, commas or semicolons, e.g. "9:00, 21:30"
                    // gives "9:00" and "21:30".
                    var timesToNotify = Settings.MeditateReminderHours.Split(new char[] { ' ', ',', ';' }, StringSplitOptions.RemoveEmptyEntries);
                    if (timesToNotify.Length > 0)
                    {
                        var notificationIds = new List<string>();
                        foreach (var time in timesToNotify)
                        {
                            try
                            {
                                var hmsArr = time.Split(':');
                                // A non-numeric hour makes Convert throw, and the catch below
                                // skips just that time; a minute that fails to parse stays 0.
                                Int32 hours = Convert.ToInt32(hmsArr[0]);
                                Int32 minutes = 0;
                                if (hmsArr.Length > 1)
                                    Int32.TryParse(hmsArr[1], out minutes);

                                // Builds today's date at the given time, e.g. "21:30" gives today
                                // at 21:30.
                                DateTime targetTime = DateTime.Today;
                                targetTime = targetTime.AddHours(hours);
                                targetTime = targetTime.AddMinutes(minutes);

                                // The id depends on the hour only, so "9:00" and "9:30" both get
                                // 109 and that id is recorded twice.
                                int notificationId = ReminderNotificationId + hours;
                                // A time already reached today moves to tomorrow, e.g. at 22:00
                                // the entry "21:30" is scheduled for 21:30 the next day.
                                if (targetTime.CompareTo(DateTime.Now) <= 0)
                                    targetTime = targetTime.AddDays(1);

                                DependencyService.Get<ILocalNotificationsHelper>().SendOnTime(notificationId, "Здесь и Сейчас", GenerateReminderMessage(), targetTime, true);
                                notificationIds.Add(notificationId.ToString());
                            }
                            catch (Exception)
                            {
                            }
                        }
                        // Stores only the ids that were scheduled without an exception, so the
                        // next run cancels exactly those.
                        Settings.MeditateReminderNotificationIds = String.Join(";", notificationIds);
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
