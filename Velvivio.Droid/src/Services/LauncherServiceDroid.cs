/*
 * Opens a file in an app the system offers for it; returns true once the request completes, while
 * failures propagate as exceptions.
 */
using Velvivio.Service;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Velvivio.Droid.Services
{
    public class LauncherServiceDroid : ILauncherService
    {
        public async Task<bool> OpenAsync(string name, string path)
        {
            await Launcher.OpenAsync(new OpenFileRequest(name, new ReadOnlyFile(path)));
            return true;
        }
    }
}
