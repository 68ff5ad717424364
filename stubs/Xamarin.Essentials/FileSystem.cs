// Stand-in for Xamarin.Essentials FileSystem: app folders under one root taken from VELVIVIO_DATA (default ~/.velvivio).
using System;
using System.IO;

namespace Xamarin.Essentials
{
    public static class FileSystem
    {
        /// <summary>Root of the app's files: $VELVIVIO_DATA, or ~/.velvivio when unset.</summary>
        static string Root
        {
            get
            {
                var root = Environment.GetEnvironmentVariable("VELVIVIO_DATA");
                if (string.IsNullOrWhiteSpace(root))
                {
                    root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".velvivio");
                }
                return root;
            }
        }

        public static string AppDataDirectory => Directory.CreateDirectory(Path.Combine(Root, "data")).FullName;

        public static string CacheDirectory => Directory.CreateDirectory(Path.Combine(Root, "cache")).FullName;
    }
}
