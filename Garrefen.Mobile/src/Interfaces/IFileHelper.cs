/*
 * Contract that maps a file name to a local file path.
 */
namespace Garrefen.Mobile.Interfaces
{
    public interface IFileHelper
    {
        string GetLocalFilePath(string filename);
    }
}
