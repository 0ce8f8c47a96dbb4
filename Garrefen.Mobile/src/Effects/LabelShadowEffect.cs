/*
 * Resolves to the platform effect exported as "HereAndNow.LabelShadowEffect", which does the
 * shadow drawing.
 */
using Xamarin.Forms;

namespace Garrefen.Mobile.Effects
{
    class LabelShadowEffect : RoutingEffect
    {
        public LabelShadowEffect() : base("HereAndNow.LabelShadowEffect")
        {
        }
    }
}
