/*
 * Code-behind that only builds the registration page's XAML controls.
 */
using Xamarin.Forms;

namespace Garrefen.Mobile.Views.Account
{
    public partial class RegisterPage : ContentPage
    {
        public RegisterPage()
        {
            InitializeComponent();
        }
    }
}
