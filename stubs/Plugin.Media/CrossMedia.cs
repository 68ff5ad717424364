// Stand-in for Plugin.Media's CrossMedia: taking or picking a photo copies the file(s) the host is given (Xamarin.Essentials.FilePicker.HostPicks or VELVIVIO_PICK_FILE) into the app's cache.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;
using Xamarin.Essentials;

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static bool IsSupported => true;

        public static IMedia Current { get; } = new HostMedia();
    }

    /// <summary>
    /// The "camera" and the "gallery" are the paths the host is given. Each photo is returned as a
    /// copy in the cache folder, since callers delete the returned file once they have stored it.
    /// </summary>
    public class HostMedia : IMedia
    {
        public Task<bool> Initialize() => Task.FromResult(true);

        public bool IsCameraAvailable => true;

        public bool IsTakePhotoSupported => true;

        public bool IsPickPhotoSupported => true;

        /// <summary>Returns null (cancelled) when the host was given no path.</summary>
        public async Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
        {
            var picked = await FilePicker.PickMultipleAsync(new PickOptions { PickerTitle = "camera" });
            var source = picked?.FirstOrDefault();
            if (source == null)
            {
                return null;
            }
            var name = string.IsNullOrWhiteSpace(options?.Name) ? Path.GetFileNameWithoutExtension(source.FileName) : options.Name;
            if (string.IsNullOrEmpty(Path.GetExtension(name)))
            {
                name += Path.GetExtension(source.FileName);
            }
            return Copy(source.FullPath, options?.Directory, name);
        }

        /// <summary>Returns null (cancelled) when the host was given no path.</summary>
        public async Task<List<MediaFile>> PickPhotosAsync(PickMediaOptions options = null)
        {
            var picked = await FilePicker.PickMultipleAsync(new PickOptions { PickerTitle = "photos" });
            return picked?.Select(file => Copy(file.FullPath, "temp", file.FileName)).ToList();
        }

        static MediaFile Copy(string sourcePath, string directory, string name)
        {
            var folder = Directory.CreateDirectory(Path.Combine(FileSystem.CacheDirectory, "media", directory ?? string.Empty)).FullName;
            var target = Path.Combine(folder, Path.GetFileName(name));
            File.Copy(sourcePath, target, true);
            return new MediaFile(target);
        }
    }
}
