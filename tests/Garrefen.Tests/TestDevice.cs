using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Threading.Tasks;
using DroidHost;
using Garrefen.Mobile.Helpers;
using GarrefenApi;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Garrefen.Tests
{
    /// <summary>
    /// One test's world: the API stand-in on a free loopback port, a new device folder, and the
    /// app started on the DroidHost as its start does. Static state the process keeps between
    /// starts (a phone would start a new process) is reset first.
    /// </summary>
    public sealed class TestDevice : IDisposable
    {
        public WebApplication Api { get; }
        public Store Store { get; }
        public string ApiUrl { get; }
        public string Folder { get; }
        public Phone Phone { get; private set; }

        public TestDevice()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Api = GarrefenApi.Program.Create(new[] { "--urls", $"http://127.0.0.1:{port}", "--Logging:LogLevel:Default=Warning" });
            Api.StartAsync().GetAwaiter().GetResult();
            Store = Api.Services.GetRequiredService<Store>();
            ApiUrl = $"http://127.0.0.1:{port}/api";

            Folder = Path.Combine(Path.GetTempPath(), "garrefen-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(Folder, "Documents"));
            Environment.SetEnvironmentVariable("HOME", Folder);
            ResetProcessState();
        }

        public string PersonalPath(string fileName) => Path.Combine(Folder, "Documents", fileName);

        /// <summary>
        /// A user on the server, stored on the device as signed in before the start.
        /// </summary>
        public int SignedInUser(string email = "anna@example.com")
        {
            UserRecord user;
            lock (Store.Lock)
                user = Store.AddUser("Анна", email, "secret1");
            Preferences.Set("UserId", user.User.Id);
            Preferences.Set("Username", email);
            return user.User.Id;
        }

        public Phone Start(Version appVersion = null) => Phone = Phone.Start(ApiUrl, Folder, appVersion);

        /// <summary>
        /// The app started again on the same device, as after the process ended.
        /// </summary>
        public Phone Restart(Version appVersion = null)
        {
            Unsubscribe();
            ResetProcessState();
            return Start(appVersion);
        }

        /// <summary>
        /// Runs app code on the main thread, as the app itself would, and waits for its result.
        /// </summary>
        public T Run<T>(Func<Task<T>> call) => Phone.Loop.Invoke(call).GetAwaiter().GetResult();

        public T ViewModel<T>() where T : class => Phone.Loop.Invoke(() => Phone.CurrentPage.BindingContext as T);

        public string Get(string path)
        {
            using (var client = new HttpClient())
                return client.GetStringAsync(ApiUrl + path).GetAwaiter().GetResult();
        }

        static void ResetProcessState()
        {
            foreach (var field in typeof(DependencyService).GetFields(BindingFlags.NonPublic | BindingFlags.Static).Where(f => typeof(IDictionary).IsAssignableFrom(f.FieldType)))
                ((IDictionary)field.GetValue(null)).Clear();
            foreach (var field in typeof(NavigationHelper).GetFields(BindingFlags.NonPublic | BindingFlags.Static))
                field.SetValue(null, null);
            Connectivity.SwitchOffline(false);
            Browser.OpenedUris.Clear();
            Share.Requests.Clear();
        }

        void Unsubscribe()
        {
            if (Phone != null)
            {
                MessagingCenter.Unsubscribe<Page, AlertArguments>(Phone, Page.AlertSignalName);
                MessagingCenter.Unsubscribe<object, int>(Phone.App, "NotificationId");
            }
        }

        public void Dispose()
        {
            Unsubscribe();
            Api.StopAsync().GetAwaiter().GetResult();
            Api.DisposeAsync().AsTask().GetAwaiter().GetResult();
        }
    }
}
