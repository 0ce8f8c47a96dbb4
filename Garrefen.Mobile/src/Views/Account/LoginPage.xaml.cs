/*
 * Code-behind that only builds the login page's XAML-defined controls.
 */
using Xamarin.Forms;

namespace Garrefen.Mobile.Views.Account
{
    public partial class LoginPage : ContentPage
    {
        public LoginPage()
        {
            InitializeComponent();
        }
    }
}
