using Xamarin.Forms;

namespace Garrefen.Mobile.Controls
{
    /// <summary>
    /// The navigation stack page NavigationHelper builds for the login and main stacks.
    /// </summary>
    public class CustomNavigationPage : NavigationPage
    {
        public CustomNavigationPage(Page root) : base(root)
        {
        }
    }
}
