/*
 * Reads an embedded resource of this assembly as text and returns it, or returns null when it
 * cannot be read.
 */
using System.IO;
using System.Reflection;

namespace Garrefen.Mobile.Helpers
{
    public class ResourcesHelper
    {
        public static string LoadResource(string resourceId)
        {
            string result = null;

            try
            {
                var assembly = typeof(ResourcesHelper).GetTypeInfo().Assembly;
                // GetManifestResourceStream returns null for an unknown resource name; the
                // StreamReader constructor then throws, the catch below swallows it, and result
                // stays null.
                using (Stream stream = assembly.GetManifestResourceStream(resourceId))
                {
                    using (StreamReader reader = new StreamReader(stream))
                    {
                        result = reader.ReadToEnd();
                    }
                }
            }
            catch
            {
            }
            return result;
        }
    }
}
