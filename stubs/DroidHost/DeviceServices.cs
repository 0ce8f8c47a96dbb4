// Part of the DroidHost stand-in for the Android device: the device services the app asks
// DependencyService for. Each does what the device would and reports it on the console; file work
// is done for real in the personal folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Garrefen.Mobile.Interfaces;

namespace DroidHost
{
    public class AppInfo : IAppInfo
    {
        readonly Version _version;

        public AppInfo(Version version)
        {
            _version = version;
        }

        public string GetVersionNumber() => $"{_version.Major}.{_version.Minor}";

        public string GetBuildNumber() => _version.Build.ToString();
    }

    public class PlatformHelper : IPlatformHelper
    {
        public Task<bool> SetCertificateTrustAsync(string uri = null, List<KeyValuePair<string, string>> keyValues = null) => Task.FromResult(true);

        public string GetDeviceId() => File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName;

        public bool CheckSystemVersion(int major, int minor) => Environment.OSVersion.Version >= new Version(major, minor);

        public bool IsOsAppThemeDark() => false;

        public void SetTheme(bool osTheme, bool darkTheme) => Console.WriteLine($"[theme] {(osTheme ? "system" : darkTheme ? "dark" : "light")}");
    }

    public class EnvironmentHelper : IEnvironmentHelper
    {
        public void SetStatusBarColor(System.Drawing.Color color, bool darkStatusBarTint) => Console.WriteLine($"[status bar] #{color.R:X2}{color.G:X2}{color.B:X2}");
    }

    public class AppRating : IAppRating
    {
        public int Requests { get; private set; }

        public void RateApp()
        {
            Requests++;
            Console.WriteLine("[rating] the store's rating page opens");
        }
    }

    public class PowerManagerHelper : IPowerManagerHelper
    {
        public bool IsInteractive => true;
    }

    public class ScheduledNotification
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public string Message { get; set; }
        public DateTime Time { get; set; }
        public bool RepeatDaily { get; set; }
    }

    /// <summary>
    /// Keeps the scheduled notifications by id, as the device's alarm list does.
    /// </summary>
    public class LocalNotificationsHelper : ILocalNotificationsHelper
    {
        public SortedDictionary<int, ScheduledNotification> Scheduled { get; } = new SortedDictionary<int, ScheduledNotification>();

        public void Send(int id, string title, string message) => SendOnTime(id, title, message, DateTime.Now);

        public void SendOnTime(int id, string title, string message, DateTime time, bool repeatDaily = false)
        {
            Scheduled[id] = new ScheduledNotification { Id = id, Title = title, Message = message, Time = time, RepeatDaily = repeatDaily };
            Console.WriteLine($"[notification] #{id} {time:dd.MM HH:mm}{(repeatDaily ? " daily" : "")}: {message}");
        }

        public void Cancel(int id)
        {
            if (Scheduled.Remove(id))
                Console.WriteLine($"[notification] #{id} cancelled");
        }
    }

    /// <summary>
    /// Files are kept in the personal folder; playing is reported, as nothing here makes sound.
    /// </summary>
    public class PlayerHelper : IPlayerHelper
    {
        public string NowPlaying { get; private set; }

        public string GetFilePathInPersonalFolder(string filename) =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), filename);

        public void DeleteFile(string path) => File.Delete(path);

        public string CreateLocalFile(byte[] content, string fileName)
        {
            var path = GetFilePathInPersonalFolder(fileName);
            File.WriteAllBytes(path, content);
            Console.WriteLine($"[player] saved {content.Length} bytes to {path}");
            return path;
        }

        public void Play(string url)
        {
            NowPlaying = url;
            Console.WriteLine($"[player] playing {url}");
        }

        public void Stop()
        {
            Console.WriteLine($"[player] stopped {NowPlaying}");
            NowPlaying = null;
        }
    }
}
