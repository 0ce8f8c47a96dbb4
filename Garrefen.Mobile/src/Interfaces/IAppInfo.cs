/*
 * Contract for reading the app's version and build numbers as strings.
 */
namespace Garrefen.Mobile.Interfaces
{
    public interface IAppInfo
    {
        string GetVersionNumber();
        string GetBuildNumber();
    }
}
