/*
 * Lets the user take a photo or pick existing photos through the Media plugin, reporting problems
 * as snackbar messages and returning an Either-style result. Both flows run their checks in the
 * same order: first plugin initialization and device support, then runtime permissions through
 * IPermissionService, then the plugin call itself. TakePicture also copies the captured photo to a
 * caller-chosen path with a .png suffix and removes the plugin's own copy. Every failure path
 * returns a Left, and exceptions are caught and mapped to the same messages as the explicit
 * checks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Velvivio.Resource;
using Velvivio.Service.Permissions;
using Velvivio.Toolkit;
using Velvivio.Toolkit.Helper;
using Velvivio.Toolkit.UserMessage.Notification;
using Velvivio.Toolkit.UserMessage;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Xamarin.Essentials;

namespace Velvivio.Service.Media
{
    public class CameraService : ICameraService
    {
        private readonly IPermissionService _permissionService;
        private readonly IUserMessageManager _userMessageManager;
        private const string DEFAULT_PICTURE_EXTENSION = ".png";

        public CameraService(IPermissionService permissionService,
                             IUserMessageManager userMessageManager)
        {
            _permissionService = permissionService;
            _userMessageManager = userMessageManager;
        }

        public async Task<IRight<(string path, string folderPath, string newExtension)>> TakePicture(FileInfo fileInfo)
        {
            try
            {
                if (!await CanTakePictures())
                {
                    _userMessageManager.Notifier.ShowSnackbar(AppResources.TakePictureNotSupported);
                    return Either.Left<(string Uri, string Base64Encoded, string Extension)>();
                }

                if (!await _permissionService.CheckPermissions<Xamarin.Essentials.Permissions.Camera, Xamarin.Essentials.Permissions.Photos>())
                {
                    _userMessageManager.Notifier.ShowSnackbar(AppResources.TakePictureNotGranted);
                    return Either.Left<(string Uri, string Base64Encoded, string Extension)>();
                }

                // The plugin stores the shot under a "temp" directory using the target file name,
                // at full size with cropping offered, rear camera first, and without saving to the
                // gallery.
                var storeCameraMediaOptions = new StoreCameraMediaOptions
                {
                    Directory = "temp",
                    Name = fileInfo.Name,
                    PhotoSize = PhotoSize.Full,
                    AllowCropping = true,
                    DefaultCamera = CameraDevice.Rear,
                    SaveToAlbum = false
                };

                var photo = await CrossMedia.Current.TakePhotoAsync(storeCameraMediaOptions);

                // When no photo is returned, the flow ends with a Left and no message, unlike the
                // support and permission failures.
                if (photo == null)
                {
                    return Either.Left<(string Uri, string Base64Encoded, string Extension)>();
                }

                // The destination folder is created if needed, so the write below does not target
                // a missing directory.
                if (!IOHelper.IsDirectoryExists(fileInfo.DirectoryName))
                {
                    IOHelper.CreateDirectory(fileInfo.DirectoryName);
                }

                // The extension is appended to the full name, so "/data/pics/item1" is saved as
                // "/data/pics/item1.png".
                var filepath = fileInfo.FullName + DEFAULT_PICTURE_EXTENSION;

                IOHelper.WriteFile(filepath, photo.GetStream());
                // The plugin's temporary file is deleted only after its stream has been written to
                // the destination.
                IOHelper.DeleteFile(photo.Path);

                // The second tuple element is always empty here.
                return Either.Right((filepath, string.Empty, DEFAULT_PICTURE_EXTENSION));
            }
            catch (NotSupportedException)
            {
                // NotSupportedException and MediaPermissionException reuse the messages of the
                // explicit support and permission checks above.
                _userMessageManager.Notifier.ShowSnackbar(AppResources.TakePictureNotSupported);
                return Either.Left<(string Uri, string Base64Encoded, string Extension)>();
            }
            catch (MediaPermissionException)
            {
                _userMessageManager.Notifier.ShowSnackbar(AppResources.TakePictureNotGranted);
                return Either.Left<(string Uri, string Base64Encoded, string Extension)>();
            }
            catch (System.Exception)
            {
                // Any other exception is shown as a generic failure message instead of
                // propagating.
                _userMessageManager.Notifier.ShowSnackbar(AppResources.UnableTakePicture);
                return Either.Left<(string Uri, string Base64Encoded, string Extension)>();
            }
        }

        public async Task<IRight<IList<MediaFile>>> PickPictures()
        {
            try
            {
                if (!await CanPickPictures())
                {
                    _userMessageManager.Notifier.ShowSnackbar(AppResources.PickPictureNotSupported);
                    return Either.Left<IList<MediaFile>>();
                }

                // Picking needs storage read and write plus photo access, a wider set than the
                // camera and photos pair used for capture.
                if (!await _permissionService.CheckPermissions<Xamarin.Essentials.Permissions.StorageRead, Xamarin.Essentials.Permissions.StorageWrite, Xamarin.Essentials.Permissions.Photos>())
                {
                    _userMessageManager.Notifier.ShowSnackbar(AppResources.PickPictureNotGranted);
                    return Either.Left<IList<MediaFile>>();
                }

                // Picked photos are resized to the plugin's Large size.
                var pickMediaOptions = new PickMediaOptions
                {
                    PhotoSize = PhotoSize.Large
                };

                var photo = await CrossMedia.Current.PickPhotosAsync(pickMediaOptions);

                // A null list ends the flow silently, with no snackbar.
                if (photo == null)
                {
                    return Either.Left<IList<MediaFile>>();
                }

                return Either.Right(photo);
            }
            catch (NotSupportedException)
            {
                _userMessageManager.Notifier.ShowSnackbar(AppResources.PickPictureNotSupported);
                return Either.Left<IList<MediaFile>>();
            }
            catch (MediaPermissionException)
            {
                _userMessageManager.Notifier.ShowSnackbar(AppResources.PickPictureNotGranted);
                return Either.Left<IList<MediaFile>>();
            }
            catch (System.Exception)
            {
                _userMessageManager.Notifier.ShowSnackbar(AppResources.UnablePickPicture);
                return Either.Left<IList<MediaFile>>();
            }
        }

        private static async Task<bool> CanTakePictures()
        {
            // Initialize must succeed before the availability properties are read; a failed
            // initialization reports the camera as unavailable.
            if (!await CrossMedia.Current.Initialize())
            {
                return false;
            }

            return CrossMedia.IsSupported &&
                   CrossMedia.Current.IsCameraAvailable &&
                   CrossMedia.Current.IsTakePhotoSupported;
        }

        private static async Task<bool> CanPickPictures()
        {
            if (!await CrossMedia.Current.Initialize())
            {
                return false;
            }

            // Picking only needs the plugin to be supported and photo picking enabled; no camera
            // is required.
            return CrossMedia.IsSupported &&
                   CrossMedia.Current.IsPickPhotoSupported;
        }
    }
}
