/*
 * Lets the user pick several files of the given types once storage permissions are granted,
 * returning them as a list or a failure result.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velvivio.Resource;
using Velvivio.Service.Permissions;
using Velvivio.Toolkit;
using Velvivio.Toolkit.UserMessage;
using Xamarin.Essentials;

namespace Velvivio.Service.Media
{
    public class FilePickerService : IFilePickerService
    {
        private readonly IPermissionService _permissionService;
        private readonly IUserMessageManager _userMessageManager;

        public FilePickerService(IPermissionService permissionService,
                                 IUserMessageManager userMessageManager)
        {
            _permissionService = permissionService;
            _userMessageManager = userMessageManager;
        }

        /// <summary>
        /// supportedFiles maps each platform to its accepted file types and is handed as-is to
        /// FilePickerFileType.
        /// </summary>
        public async Task<IRight<IList<FileResult>>> PickFiles(Dictionary<DevicePlatform, IEnumerable<string>> supportedFiles)
        {
            try
            {
                // Both read and write storage permissions are required before the picker opens,
                // and a refusal shows a snackbar.
                if (!await _permissionService.CheckPermissions<Xamarin.Essentials.Permissions.StorageRead, Xamarin.Essentials.Permissions.StorageWrite>())
                {
                    _userMessageManager.Notifier.ShowSnackbar(AppResources.PickFileNotGranted);
                    return Either.Left<IList<FileResult>>();
                }

                var result = await FilePicker.PickMultipleAsync(new PickOptions()
                {
                    PickerTitle = AppResources.SelectFiles,
                    FileTypes = new FilePickerFileType(supportedFiles)
                });

                // A null result from the picker gives a Left without any message.
                if (result == null)
                {
                    return Either.Left<IList<FileResult>>();
                }

                // The picked files are copied into a list.
                return Either.Right(result.ToList());
            }
            catch (System.Exception)
            {
                // Any exception becomes a silent Left; only a denied permission shows a snackbar.
                return Either.Left<IList<FileResult>>();
            }
        }
    }
}
