// Stand-in for Xamarin.Essentials DeviceInfo, DevicePlatform and DeviceIdiom: describes the machine the host runs on.
using System;

namespace Xamarin.Essentials
{
    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        readonly string _name;

        DevicePlatform(string name) => _name = name;

        public static DevicePlatform Android { get; } = new DevicePlatform("Android");
        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");
        public static DevicePlatform Unknown { get; } = new DevicePlatform("Unknown");

        public static DevicePlatform Create(string name) => new DevicePlatform(name);

        public bool Equals(DevicePlatform other) => string.Equals(_name, other._name, StringComparison.Ordinal);
        public override bool Equals(object obj) => obj is DevicePlatform other && Equals(other);
        public override int GetHashCode() => _name?.GetHashCode() ?? 0;
        public override string ToString() => _name ?? string.Empty;
        public static bool operator ==(DevicePlatform left, DevicePlatform right) => left.Equals(right);
        public static bool operator !=(DevicePlatform left, DevicePlatform right) => !left.Equals(right);
    }

    public readonly struct DeviceIdiom : IEquatable<DeviceIdiom>
    {
        readonly string _name;

        DeviceIdiom(string name) => _name = name;

        public static DeviceIdiom Phone { get; } = new DeviceIdiom("Phone");
        public static DeviceIdiom Tablet { get; } = new DeviceIdiom("Tablet");
        public static DeviceIdiom Desktop { get; } = new DeviceIdiom("Desktop");

        public bool Equals(DeviceIdiom other) => string.Equals(_name, other._name, StringComparison.Ordinal);
        public override bool Equals(object obj) => obj is DeviceIdiom other && Equals(other);
        public override int GetHashCode() => _name?.GetHashCode() ?? 0;
        public override string ToString() => _name ?? string.Empty;
        public static bool operator ==(DeviceIdiom left, DeviceIdiom right) => left.Equals(right);
        public static bool operator !=(DeviceIdiom left, DeviceIdiom right) => !left.Equals(right);
    }

    public static class DeviceInfo
    {
        /// <summary>The host's operating system (Linux, Windows or macOS), neither Android nor iOS.</summary>
        public static DevicePlatform Platform { get; } = DevicePlatform.Create(
            OperatingSystem.IsLinux() ? "Linux" : OperatingSystem.IsWindows() ? "Windows" : OperatingSystem.IsMacOS() ? "macOS" : "Unknown");

        /// <summary>
        /// Always Desktop in this stub, whereas Xamarin.Essentials reports the idiom of the device
        /// it runs on, such as Phone or Tablet.
        /// </summary>
        public static DeviceIdiom Idiom => DeviceIdiom.Desktop;

        /// <summary>
        /// Gives the host's machine name, unlike Xamarin.Essentials, where Model is the device's
        /// hardware model.
        /// </summary>
        public static string Model => Environment.MachineName;

        public static Version Version => Environment.OSVersion.Version;

        public static string VersionString => Version.ToString();
    }
}
