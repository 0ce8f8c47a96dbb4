/*
 * Contract for platform-specific operations: certificate trust setup, a device id, a system
 * version check against major and minor numbers, and app theme queries and changes.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Garrefen.Mobile.Interfaces
{
    public interface IPlatformHelper
    {
        Task<bool> SetCertificateTrustAsync(string uri = null, List<KeyValuePair<string, string>> keyValues = null);
        string GetDeviceId();
        bool CheckSystemVersion(int major, int minor);
        bool IsOsAppThemeDark();
        void SetTheme(bool osTheme, bool darkTheme);
    }
}
