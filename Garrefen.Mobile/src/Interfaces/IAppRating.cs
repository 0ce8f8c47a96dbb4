/*
 * Contract for a single action that starts rating the app.
 */
namespace Garrefen.Mobile.Interfaces
{
    public interface IAppRating
    {
        void RateApp();
    }
}
