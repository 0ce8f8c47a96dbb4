/*
 * Picks one of two navigation stacks, login or main.
 */
namespace Garrefen.Mobile.Helpers
{
    public enum NavigationStackType
    {
        Login,
        Main
    }
}
