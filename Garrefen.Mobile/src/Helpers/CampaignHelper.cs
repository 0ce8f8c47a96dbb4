/*
 * Builds and shows the system share sheet that invites a friend to install the app.
 * ShareWithFriendRequest reads the stored user id and turns it into a scrambled token with
 * EncodeUserId. It formats that token into the platform's ShareUrl and passes the result, with
 * ShareText, to Xamarin.Essentials Share.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Garrefen.Mobile.Helpers
{
    public class CampaignHelper
    {
        public static int HashCode { get; } = 375;

        /// <summary>
        /// Only the Android URL contains the {0} placeholder, so on iOS String.Format leaves the
        /// URL unchanged and the token is dropped; any other platform gets the literal "Unknown
        /// Platform".
        /// </summary>
        public static string ShareUrl => DeviceInfo.Platform == DevicePlatform.Android
            ? "https://play.google.com/store/apps/details?id=com.sellara.android&referrer=utm_source%3Ddirect%26utm_medium%3Dreferral%26utm_content%3D{0}%26utm_campaign%3Dshare_with_friend"
            : DeviceInfo.Platform == DevicePlatform.iOS 
                ? "https://apps.apple.com/au/app/idYOUR_APP_ID" 
                : "Unknown Platform";

        public static string ShareText => DeviceInfo.Platform == DevicePlatform.Android
            ? $"Привет!{Environment.NewLine}Я использую приложение Здесь и Сейчас для медитации, расслабления и улучшения сна. Посмотри, может тебе тоже понравится, по этой ссылке - месяц бесплатный:{Environment.NewLine}"
            : $"Привет!{Environment.NewLine}Я использую приложение Здесь и Сейчас для медитации, расслабления и улучшения сна. Посмотри, может тебе тоже понравится:{Environment.NewLine}";

        public static async Task ShareWithFriendRequest()
        {
            var userId = Settings.UserId;
            // A user id of zero or less means nothing is shared.
            if (userId > 0)
            {
                var url = String.Format(ShareUrl, EncodeUserId(userId));

                await Share.RequestAsync(new ShareTextRequest
                {
                    Uri = url,
                    Title = "Поделиться с другом",
                    Subject = $"Попробуй приложение для медитаций",
                    Text = ShareText
                });
            }
        }

        /// <summary>
        /// Multiplies the id by HashCode, then inserts zero or one random letter from pool before
        /// each digit of the product. For example, id 2 gives 750, which may come out as "7x5Q0".
        /// Any exception yields an empty string.
        /// </summary>
        private static string EncodeUserId(int userId)
        {
            try
            {
                // 100 slots exceed the longest possible result, since an int's text has at most
                // eleven characters and each gains at most one letter.
                var chars = new char[100];

                var r = new Random();

                var pool = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz";

                int c, i;
                var userIdValue = userId * HashCode;
                var userIdStr = userIdValue.ToString().ToCharArray();

                for (i = 0, c = 0; i < userIdStr.Length; i++)
                {
                    var r1 = r.Next(2);

                    for (int j = 0; j < r1; j++)
                    {
                        chars[c++] = pool[r.Next(pool.Length)];
                    }

                    chars[c++] = userIdStr[i];
                }

                return new String(chars.Take(c).ToArray()).Trim();
            }
            catch (Exception)
            {
                return String.Empty;
            }
        }
    }
}
