/*
 * Code-behind that only builds the privacy policy page's XAML controls.
 */
using Xamarin.Forms;

namespace Garrefen.Mobile.Views.Account
{
    public partial class PrivacyPolicyPage : ContentPage
    {
        public PrivacyPolicyPage()
        {
            InitializeComponent();
        }
    }
}
