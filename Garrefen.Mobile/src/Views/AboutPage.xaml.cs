/*
 * Shows the About page; its OnAppearing stops early in the designer and otherwise does nothing
 * beyond the base call.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Garrefen.Mobile.Views
{
    public partial class AboutPage : ContentPage
    {
        public AboutPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (DesignMode.IsDesignModeEnabled)
            {
                return;
            }
        }
    }
}
