// Stand-in for Plugin.Media's abstractions (options, media file, exception): plain data the host's media stand-in fills.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Plugin.Media.Abstractions
{
    public enum PhotoSize
    {
        Small = 0,
        Medium = 1,
        Large = 2,
        Full = 3
    }

    public enum CameraDevice
    {
        Rear = 0,
        Front = 1
    }

    public class StoreCameraMediaOptions
    {
        public string Directory { get; set; }

        public string Name { get; set; }

        public PhotoSize PhotoSize { get; set; } = PhotoSize.Full;

        public bool AllowCropping { get; set; }

        public CameraDevice DefaultCamera { get; set; } = CameraDevice.Rear;

        public bool SaveToAlbum { get; set; }
    }

    public class PickMediaOptions
    {
        public PhotoSize PhotoSize { get; set; } = PhotoSize.Full;
    }

    /// <summary>A photo file the app owns: callers may delete Path once they have copied it.</summary>
    public class MediaFile
    {
        /// <summary>
        /// MediaFile here takes only a path, and GetStream reopens that file on each call, while
        /// Plugin.Media's MediaFile is built with a stream getter.
        /// </summary>
        public MediaFile(string path) => Path = path ?? throw new ArgumentNullException(nameof(path));

        public string Path { get; }

        public Stream GetStream() => File.OpenRead(Path);
    }

    public class MediaPermissionException : Exception
    {
        public MediaPermissionException(string message) : base(message)
        {
        }
    }

    public interface IMedia
    {
        Task<bool> Initialize();

        bool IsCameraAvailable { get; }

        bool IsTakePhotoSupported { get; }

        bool IsPickPhotoSupported { get; }

        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);

        Task<List<MediaFile>> PickPhotosAsync(PickMediaOptions options = null);
    }
}
