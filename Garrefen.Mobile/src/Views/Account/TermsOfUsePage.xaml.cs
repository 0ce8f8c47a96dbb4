/*
 * Code-behind that only builds the terms of use page's XAML controls.
 */
using Xamarin.Forms;

namespace Garrefen.Mobile.Views.Account
{
    public partial class TermsOfUsePage : ContentPage
    {
        public TermsOfUsePage()
        {
            InitializeComponent();
        }
    }
}
