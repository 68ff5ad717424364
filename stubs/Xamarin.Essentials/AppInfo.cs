// Stand-in for Xamarin.Essentials VersionTracking and AppInfo: the version is the entry assembly's; opening the settings is reported by the host.
using System;
using System.Reflection;

namespace Xamarin.Essentials
{
    public static class VersionTracking
    {
        static Version EntryVersion => Assembly.GetEntryAssembly()?.GetName().Version ?? new Version(1, 0, 0, 0);

        /// <summary>Major.Minor.Build of the entry assembly, e.g. "1.4.0".</summary>
        public static string CurrentVersion => EntryVersion.ToString(3);

        /// <summary>The revision of the entry assembly's version.</summary>
        public static string CurrentBuild => Math.Max(EntryVersion.Revision, 0).ToString();
    }

    public static class AppInfo
    {
        public static void ShowSettingsUI() => Console.WriteLine("[settings] app settings opened");
    }
}
