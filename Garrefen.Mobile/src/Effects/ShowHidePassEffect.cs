/*
 * Resolves to the platform effect exported as "HereAndNow.ShowHidePassEffect" and carries a text
 * property alongside it.
 */
using Xamarin.Forms;

namespace Garrefen.Mobile.Effects
{
    public class ShowHidePassEffect : RoutingEffect
    {
        public string EntryText { get; set; }

        public ShowHidePassEffect() : base("HereAndNow.ShowHidePassEffect")
        {
        }
    }
}
