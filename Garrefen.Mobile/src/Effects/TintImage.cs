/*
 * Resolves to the platform effect "HereAndNow.TintImage" and holds a tint color that can only be
 * set when the effect is constructed.
 */
using Xamarin.Forms;

namespace Garrefen.Mobile.Effects
{
    public class TintImage : RoutingEffect
    {
        public Color TintColor { get; private set; }

        public TintImage(Color color) : base("HereAndNow.TintImage")
        {
            TintColor = color;
        }
    }
}
