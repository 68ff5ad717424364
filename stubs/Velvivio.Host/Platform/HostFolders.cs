// Stand-in for the phone's app storage: every file the host writes lives under VELVIVIO_DATA (default ~/.velvivio).
using System;
using System.IO;

namespace Velvivio.Host.Platform
{
    public static class HostFolders
    {
        /// <summary>$VELVIVIO_DATA, or ~/.velvivio when unset (the same root the Xamarin.Essentials stand-in uses).</summary>
        public static string Root
        {
            get
            {
                var root = Environment.GetEnvironmentVariable("VELVIVIO_DATA");
                if (string.IsNullOrWhiteSpace(root))
                {
                    root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".velvivio");
                }
                return Directory.CreateDirectory(root).FullName;
            }
        }

        /// <summary>A folder under the root, created when missing.</summary>
        public static string Folder(string name) => Directory.CreateDirectory(Path.Combine(Root, name)).FullName;
    }
}
