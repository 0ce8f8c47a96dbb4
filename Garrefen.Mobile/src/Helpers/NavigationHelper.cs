/*
 * Switches the app's root page between two navigation stacks, one rooted at a login page and one
 * at a main page, and pops modal pages. Each stack is created on first use and cached in a static
 * field, so it is built once per process and keeps its pushed pages across switches. The stack
 * last installed as the root is remembered, so a bootstrap call can reinstall it in place of the
 * requested one. The async switch can also pop the main stack back to its root after switching.
 */
using System.Threading.Tasks;
using Garrefen.Mobile.Controls;
using Garrefen.Mobile.Services;
using Garrefen.Mobile.Views;
using Garrefen.Mobile.Views.Account;
using Xamarin.Forms;

namespace Garrefen.Mobile.Helpers
{
    public class NavigationHelper
    {
        /// <summary>
        /// Cached stacks, filled lazily by the getters below and reused on every later switch.
        /// </summary>
        private static NavigationPage _mainPage;
        private static NavigationPage _loginPage;
        /// <summary>
        /// Set only when SwitchNavigationStack actually installs a page as
        /// Application.Current.MainPage.
        /// </summary>
        private static NavigationPage _lastNavigationPage;

        private static NavigationPage GetMainStack()
        {
            if (_mainPage == null) _mainPage = GetNavigationPage(new MainPage());
            return _mainPage;
        }
        private static NavigationPage GetLoginStack()
        {
            if (_loginPage == null) _loginPage = GetNavigationPage(new LoginPage());
            return _loginPage;
        }

        private static NavigationPage GetNavigationPage(Page page)
        {
            return new CustomNavigationPage(page);
        }

        public static void SwitchNavigationStack(NavigationStackType stack, bool bootstrap = false)
        {
            NavigationPage navigationPage;

            // With bootstrap set and a stack installed earlier, the stack argument is ignored and
            // the remembered stack wins.
            if (bootstrap && _lastNavigationPage != null)
            {
                navigationPage = _lastNavigationPage;
            }
            else
            {
                switch (stack)
                {
                    case NavigationStackType.Login:
                        navigationPage = GetLoginStack();
                        break;
                    case NavigationStackType.Main:
                        navigationPage = GetMainStack();
                        break;
                    // Any value other than Login or Main falls back to the login stack.
                    default:
                        navigationPage = GetLoginStack();
                        break;
                    
                }
            }

            // Reassigns the root only when it differs, so switching to the stack already shown
            // changes nothing.
            if (Application.Current.MainPage != navigationPage)
            {
                Application.Current.MainPage = navigationPage;
                _lastNavigationPage = navigationPage;
            }
        }

        public static async Task SwitchNavigationStackAsync(NavigationStackType stack, bool popToRoot = false)
        {
            SwitchNavigationStack(stack);
            // Only the main stack is popped to its root; MainPage at this point is the stack just
            // selected, since no bootstrap is passed.
            if (stack == NavigationStackType.Main && popToRoot) await Application.Current.MainPage.Navigation.PopToRootAsync();
        }

        public static async Task PopModalAsync(bool popToRoot = false)
        {
            // With popToRoot the loop pops until the modal stack is empty; otherwise one modal
            // page is popped, and an empty modal stack is a no-op.
            if (popToRoot)
                while (Application.Current.MainPage.Navigation.ModalStack.Count > 0)
                    await Application.Current.MainPage.Navigation.PopModalAsync();
            else if (Application.Current.MainPage.Navigation.ModalStack.Count > 0)
                await Application.Current.MainPage.Navigation.PopModalAsync();
        }
    }
}
