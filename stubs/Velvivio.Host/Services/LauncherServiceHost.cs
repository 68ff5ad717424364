// Stand-in for 001's LauncherServiceDroid (Launcher.OpenAsync on a file): opening the file in another app is printed.
using System;
using System.IO;
using System.Threading.Tasks;
using Velvivio.Service;

namespace Velvivio.Host.Services
{
    public class LauncherServiceHost : ILauncherService
    {
        /// <summary>A missing file throws, as the launcher's would.</summary>
        public Task<bool> OpenAsync(string name, string path)
        {
            if (!File.Exists(path))
            {
                throw new FileNotFoundException("The file to open does not exist.", path);
            }
            Console.WriteLine($"[open] {name}: {Path.GetFullPath(path)} ({new FileInfo(path).Length} bytes)");
            return Task.FromResult(true);
        }
    }
}
