/*
 * Contract for playing from a URL and stopping, plus creating, locating and deleting local files.
 */
namespace Garrefen.Mobile.Interfaces
{
    public interface IPlayerHelper
    {
        string GetFilePathInPersonalFolder(string filename);
        void DeleteFile(string path);
        string CreateLocalFile(byte[] content, string fileName);
        void Play(string url);
        void Stop();
    }
}
