/*
 * Applies and reports the app's light or dark theme from the two theme flags in Settings.
 * SetAppTheme sets Application.Current.UserAppTheme, passes the choice to IPlatformHelper and
 * colors the status bar from the app's resources. IsDarkAppTheme answers from the explicit choice
 * or, when none is set, from the system.
 */
using Garrefen.Mobile.Interfaces;
using System.Drawing;
using Xamarin.Forms;

namespace Garrefen.Mobile.Helpers
{
    public class ThemeHelper
    {
        /// <summary>
        /// Null arguments fall back to the stored flags, so a caller can apply a choice before
        /// saving it. Off iOS the stored flags read false, so a call there without arguments ends
        /// with Unspecified.
        /// </summary>
        public static void SetAppTheme(bool? useUserAppTheme = null, bool? useDarkAppTheme = null)
        {
            var userTheme = useUserAppTheme ?? Settings.UseUserAppTheme;
            var darkTheme = useDarkAppTheme ?? Settings.UseDarkAppTheme;

            if (userTheme)
            {
                Application.Current.UserAppTheme = darkTheme ? OSAppTheme.Dark : OSAppTheme.Light;
            }
            else
            {
                Application.Current.UserAppTheme = OSAppTheme.Unspecified;
            }

            // SetTheme receives the inverse of userTheme, true when no explicit theme is chosen.
            DependencyService.Get<IPlatformHelper>().SetTheme(!userTheme, darkTheme);

            // The color follows darkTheme even when userTheme is false; the status-bar step is
            // skipped if no IEnvironmentHelper is registered.
            var color = darkTheme ? (Xamarin.Forms.Color)Application.Current.Resources["PrimaryColorDark"] : (Xamarin.Forms.Color)Application.Current.Resources["PrimaryColorLight"];
            DependencyService.Get<IEnvironmentHelper>()?.SetStatusBarColor(color, darkTheme);
        }

        public static bool IsDarkAppTheme()
        {
            bool result;
            // UseUserAppTheme always reads false off iOS, so Android always reaches the else
            // branch.
            if (Settings.UseUserAppTheme)
            {
                result = Settings.UseDarkAppTheme;
            }
            else
            {
                result = Application.Current.RequestedTheme == OSAppTheme.Dark;
                // On Android the platform helper decides and replaces the RequestedTheme check
                // above.
                if (Device.RuntimePlatform == Device.Android)
                {
                    result = DependencyService.Get<IPlatformHelper>().IsOsAppThemeDark();
                }
            }

            return result;
        }
    }
}
