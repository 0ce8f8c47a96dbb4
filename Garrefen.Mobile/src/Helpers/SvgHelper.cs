/*
 * Declares an empty helper class with only a parameterless constructor.
 */
namespace Garrefen.Mobile.Helpers
{
    public class SvgHelper
    {
        public SvgHelper()
        {
        }
    }
}
