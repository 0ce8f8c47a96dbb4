// Stand-in for the phone side of Xamarin.Essentials: describes the DroidHost device.
using System;
using System.Reflection;

namespace Xamarin.Essentials
{
    public struct DevicePlatform : IEquatable<DevicePlatform>
    {
        readonly string _name;

        DevicePlatform(string name) => _name = name;

        public static DevicePlatform Android { get; } = new DevicePlatform("Android");
        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");
        public static DevicePlatform UWP { get; } = new DevicePlatform("UWP");

        public bool Equals(DevicePlatform other) => _name == other._name;
        public override bool Equals(object obj) => obj is DevicePlatform other && Equals(other);
        public override int GetHashCode() => _name?.GetHashCode() ?? 0;
        public override string ToString() => _name ?? string.Empty;
        public static bool operator ==(DevicePlatform left, DevicePlatform right) => left.Equals(right);
        public static bool operator !=(DevicePlatform left, DevicePlatform right) => !left.Equals(right);
    }

    public enum DeviceType
    {
        Unknown = 0,
        Physical = 1,
        Virtual = 2
    }

    public enum DeviceIdiom
    {
        Unknown = 0,
        Phone = 1,
        Tablet = 2
    }

    public static class DeviceInfo
    {
        /// <summary>
        /// These values are fixed at Android and a virtual phone on any machine, whereas
        /// Xamarin.Essentials reports the real device.
        /// </summary>
        public static DevicePlatform Platform => DevicePlatform.Android;
        public static DeviceType DeviceType => DeviceType.Virtual;
        public static DeviceIdiom Idiom => DeviceIdiom.Phone;
        public static string Manufacturer => "DroidHost";
        /// <summary>
        /// This gives the operating system's platform name, not a device model as
        /// Xamarin.Essentials does.
        /// </summary>
        public static string Model => Environment.OSVersion.Platform.ToString();
        public static string Name => Environment.MachineName;
        public static string VersionString => Environment.OSVersion.Version.ToString();
    }

    public static class AppInfo
    {
        /// <summary>
        /// The name of the program the device runs.
        /// </summary>
        public static string PackageName => Assembly.GetEntryAssembly()?.GetName().Name;
    }
}
