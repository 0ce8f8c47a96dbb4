// Stand-in for the phone side of Xamarin.Essentials (its served build for this machine only
// throws): the members the app calls, doing the work on this machine.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Key/value store kept as one JSON file in the personal folder, read and written on each call.
    /// </summary>
    public static class Preferences
    {
        static readonly object _lock = new object();

        /// <summary>
        /// Both stores are files in this machine's personal folder, whereas Xamarin.Essentials uses
        /// the platform's own stores, such as SharedPreferences on Android.
        /// </summary>
        internal static string StorePath(string fileName) =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), fileName);

        internal static Dictionary<string, string> Load(string fileName)
        {
            var path = StorePath(fileName);
            return File.Exists(path)
                ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path)) ?? new Dictionary<string, string>()
                : new Dictionary<string, string>();
        }

        internal static void Write(string fileName, string key, string value)
        {
            lock (_lock)
            {
                var values = Load(fileName);
                if (value == null)
                    values.Remove(key);
                else
                    values[key] = value;
                Directory.CreateDirectory(Path.GetDirectoryName(StorePath(fileName)));
                File.WriteAllText(StorePath(fileName), JsonConvert.SerializeObject(values, Formatting.Indented));
            }
        }

        static string Read(string key)
        {
            lock (_lock)
            {
                return Load("preferences.json").TryGetValue(key, out var value) ? value : null;
            }
        }

        public static string Get(string key, string defaultValue) => Read(key) ?? defaultValue;
        public static int Get(string key, int defaultValue) => int.TryParse(Read(key), out var v) ? v : defaultValue;
        public static long Get(string key, long defaultValue) => long.TryParse(Read(key), out var v) ? v : defaultValue;
        public static bool Get(string key, bool defaultValue) => bool.TryParse(Read(key), out var v) ? v : defaultValue;
        public static DateTime Get(string key, DateTime defaultValue) => long.TryParse(Read(key), out var v) ? DateTime.FromBinary(v) : defaultValue;

        public static void Set(string key, string value) => Write("preferences.json", key, value);
        public static void Set(string key, int value) => Set(key, value.ToString());
        public static void Set(string key, long value) => Set(key, value.ToString());
        public static void Set(string key, bool value) => Set(key, value.ToString());
        public static void Set(string key, DateTime value) => Set(key, value.ToBinary().ToString());
    }

    /// <summary>
    /// The device keystore: a separate file in the personal folder.
    /// </summary>
    public static class SecureStorage
    {
        public static System.Threading.Tasks.Task<string> GetAsync(string key) =>
            System.Threading.Tasks.Task.FromResult(Preferences.Load("securestorage.json").TryGetValue(key, out var value) ? value : null);

        /// <summary>
        /// The value goes into the JSON file as written, whereas Xamarin.Essentials encrypts it
        /// with the platform keystore before saving.
        /// </summary>
        public static System.Threading.Tasks.Task SetAsync(string key, string value)
        {
            Preferences.Write("securestorage.json", key, value);
            return System.Threading.Tasks.Task.CompletedTask;
        }

        public static bool Remove(string key)
        {
            var found = Preferences.Load("securestorage.json").ContainsKey(key);
            Preferences.Write("securestorage.json", key, null);
            return found;
        }
    }
}
