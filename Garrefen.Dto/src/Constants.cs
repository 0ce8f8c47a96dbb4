/*
 * Holds one shared string constant, the callback scheme name.
 */
namespace Garrefen.Dto
{
    public class Constants
    {
        public const string CallbackScheme = "sellara";
    }
}
