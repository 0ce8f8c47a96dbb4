using System;
using Xamarin.Forms;

namespace Garrefen.Mobile.Controls
{
    /// <summary>
    /// A page that can take over the back button: with EnableBackButtonOverride set, back runs
    /// CustomBackButtonAction and the page stays.
    /// </summary>
    public class BackControlledContentPage : ContentPage
    {
        public bool EnableBackButtonOverride { get; set; }

        public Action CustomBackButtonAction { get; set; }

        protected override bool OnBackButtonPressed()
        {
            if (EnableBackButtonOverride && CustomBackButtonAction != null)
            {
                CustomBackButtonAction.Invoke();
                return true;
            }
            return base.OnBackButtonPressed();
        }
    }
}
