/*
 * Registered through the assembly Dependency attribute so shared code can resolve IFileHelper,
 * mapping file names into the app's personal folder.
 */
using Garrefen.Mobile.Interfaces;
using System;
using System.IO;

using Xamarin.Forms;

[assembly: Dependency(typeof(Garrefen.Mobile.Droid.Dependencies.FileHelper))]
namespace Garrefen.Mobile.Droid.Dependencies
{
    public class FileHelper : IFileHelper
    {
        public string GetLocalFilePath(string fileName)
        {
            string path = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            // If fileName is rooted, Path.Combine returns it unchanged.
            return Path.Combine(path, fileName);
        }
    }
}
