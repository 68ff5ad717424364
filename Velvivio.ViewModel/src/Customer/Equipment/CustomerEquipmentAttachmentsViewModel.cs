/*
 * Loads, lists and adds file attachments for one piece of customer equipment. Initialize stores
 * the customer and equipment ids, reloads the list from the attachment service and sorts it by
 * name, and every attachment created later carries those ids. Picked files, photos and camera
 * pictures are first copied to the location the service assigns. They are then either saved at
 * once or sent to a name-validation screen, whose confirm or cancel result comes back through
 * handlers bound on the messaging service. AddAttachment is the shared save step behind every
 * path, and IsActionRunning blocks the capture commands while a load or camera capture runs.
 */
using Velvivio.Model.Customer.Equipment;
using Velvivio.Model.Document.Attachment;
using Velvivio.Resource;
using Velvivio.Service.Customer.Equipment;
using Velvivio.Service.Media;
using Velvivio.Toolkit.ActionSheet;
using Velvivio.Toolkit.Command;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.Helper;
using Velvivio.Toolkit.UserMessage;
using Velvivio.ViewModel.Attachment;
using Velvivio.ViewModel.Customer.Factory;
using Velvivio.ViewModel.Messaging.Customer.Equipment;
using Velvivio.ViewModel.Navigation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Velvivio.ViewModel.Customer.Equipment
{
    public class CustomerEquipmentAttachmentsViewModel : AttachmentsViewModelBase<ICustomerEquipmentAttachmentViewModel>, ICustomerEquipmentAttachmentsViewModel
    {
        private readonly INavigationManager _navigationManager;
        private readonly ICustomerEquipmentAttachmentViewModelFactory _equipmentAttachmentViewModelFactory;
        private readonly ICustomerEquipmentAttachmentService _equipmentAttachmentService;
        private readonly ICustomerEquipmentAttachmentMessagingService _equipmentAttachmentMessagingService;

        /// <summary>
        /// Backs IsActionRunning; it is true while Initialize or TakePicture runs, and while it is
        /// true both capture commands are disabled.
        /// </summary>
        private bool _isActionRunning;
        private bool _showAsPopup;

        /// <summary>
        /// Set by Initialize and stamped onto each CustomerEquipmentAttachmentInfo this class
        /// creates.
        /// </summary>
        private Guid _customerId;
        private Guid _equipmentId;
        private bool _hasAttachments;

        public CustomerEquipmentAttachmentsViewModel(ICameraService cameraService, IFilePickerService filePickerService, IUserMessageManager userMessageManager,
            INavigationManager navigationManager, ICustomerEquipmentAttachmentViewModelFactory equipmentAttachmentViewModelFactory,
            ICustomerEquipmentAttachmentService equipmentAttachmentService, ICustomerEquipmentAttachmentMessagingService equipmentAttachmentMessagingService)
            : base(cameraService, filePickerService, userMessageManager)
        {
            _navigationManager = navigationManager;
            _equipmentAttachmentViewModelFactory = equipmentAttachmentViewModelFactory;
            _equipmentAttachmentService = equipmentAttachmentService;
            _equipmentAttachmentMessagingService = equipmentAttachmentMessagingService;

            Attachments = new ObservableCollection<ICustomerEquipmentAttachmentViewModel>();

            _hasAttachments = false;
            _isActionRunning = false;
            _equipmentId = Guid.Empty;

            // Both capture commands are disabled when the configuration is read-only or an action
            // is running; the IsActionRunning setter asks them to re-evaluate.
            TakePictureCommand = new AsyncCommand(TakePicture, () => !Velvivio.Resource.Configuration.IsReadonly && !IsActionRunning);
            PickFileCommand = new AsyncCommand(PickFile, () => !Velvivio.Resource.Configuration.IsReadonly && !IsActionRunning);
            // Closing is only allowed in popup mode; the ShowAsPopup setter refreshes this
            // command's state.
            ClosePopupCommand = new AsyncCommand(navigationManager.CloseLastPopupDisplayed, () => ShowAsPopup);

            // Deletion messages carry the attachment id. An id that is not in the list is ignored,
            // and HasAttachments is recomputed either way.
            equipmentAttachmentMessagingService.BindAttachmentDeleted((sender, arg) =>
            {
                var attachment = Attachments.FirstOrDefault(a => a.Attachment.Id == arg.Id);
                if (attachment != null)
                {
                    Attachments.Remove(attachment);
                }

                HasAttachments = Attachments.Any();
            });
        }

        public IAsyncCommand TakePictureCommand { get; }
        public IAsyncCommand PickFileCommand { get; }
        public IAsyncCommand ClosePopupCommand { get; }

        public override ObservableCollection<ICustomerEquipmentAttachmentViewModel> Attachments { get; }

        /// <summary>
        /// Each set raises the change notification and refreshes CanExecute on both capture
        /// commands, so the UI re-enables them as soon as the flag drops.
        /// </summary>
        public override bool IsActionRunning
        {
            get => _isActionRunning;
            protected set
            {
                _isActionRunning = value;

                RaisePropertyChanged();

                TakePictureCommand?.ChangeCanExecute();
                PickFileCommand?.ChangeCanExecute();
            }
        }

        /// <summary>
        /// Set only by Initialize. It decides whether finishing or cancelling an add closes the top
        /// popup or goes back to the previous page.
        /// </summary>
        public bool ShowAsPopup
        {
            get => _showAsPopup;
            private set
            {
                _showAsPopup = value;
                RaisePropertyChanged();
                ClosePopupCommand?.ChangeCanExecute();
            }
        }

        /// <summary>
        /// Kept in step by Initialize, AddAttachment and the deletion handler, each of which
        /// recomputes it from Attachments.Any().
        /// </summary>
        public bool HasAttachments
        {
            get => _hasAttachments;
            private set
            {
                _hasAttachments = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Clears the list and rebuilds it from the stored records of the given equipment, creating
        /// one item view model per record, then sorts it by name. IsActionRunning stays true for
        /// the whole load and is reset in finally, so the capture commands come back even if the
        /// service call throws.
        /// </summary>
        public async Task Initialize(Guid customerId, Guid equipmentId, bool showAsPopup)
        {
            IsActionRunning = true;

            ShowAsPopup = showAsPopup;

            try
            {
                _customerId = customerId;
                _equipmentId = equipmentId;

                Attachments.Clear();

                var list = await _equipmentAttachmentService.GetByEquipmentId(equipmentId).RunOnThread();

                foreach (var item in list)
                {
                    var newAttachment = _equipmentAttachmentViewModelFactory.CreateViewModel(item);

                    Attachments.Add(newAttachment);
                }

                HasAttachments = Attachments.Any();

                SortAttachments();
            }
            finally
            {
                IsActionRunning = false;
            }
        }

        /// <summary>
        /// Copies a picked file under a fresh id into the service's storage location, then shows
        /// the validation screen so the user can confirm its name. The confirmed handler saves
        /// under a de-duplicated name and navigates back. The cancelled handler navigates back and
        /// deletes what was copied. For PDFs a thumbnail image is exported first and previewed
        /// instead; if no thumbnail file appears, the attachment is saved at once without a prompt.
        /// </summary>
        protected override async Task AddSingleFile(FileResult file)
        {
            // The proposal is made unique against the current items. For example, a base name
            // "Invoice" with an existing item "Invoice" becomes "Invoice (1)".
            var attachmentName = BuildAttachmentName(file.FileName.GetFileNameWithoutExtension());
            var fileExtension = file.FileName.GetExtension();

            var attachment = new CustomerEquipmentAttachmentInfo(Guid.NewGuid(), _customerId, _equipmentId, attachmentName, fileExtension);

            var destinationFileInfo = _equipmentAttachmentService.GetFileInfo(attachment);

            // The target directory is created on demand so that WriteFile has a place to write.
            if (!destinationFileInfo.DirectoryName.IsDirectoryExists())
            {
                destinationFileInfo.DirectoryName.CreateDirectory();
            }

            var stream = await file.OpenReadAsync().RunOnThread();

            destinationFileInfo.FullName.WriteFile(stream);

            // The name returned by the validation screen is de-duplicated again, because the user
            // may have changed it. On a failed save no navigation happens and a snackbar is shown
            // instead.
            _equipmentAttachmentMessagingService.BindAttachmentNameConfirmed(async (sender, arg) =>
            {
                attachment.Name = BuildAttachmentName(arg);

                var resultStep6 = await AddAttachment(attachment);
                if (resultStep6)
                {
                    if (ShowAsPopup)
                    {
                        await _navigationManager.CloseLastPopupDisplayed();
                    }
                    else
                    {
                        await _navigationManager.ShowPrevious();
                    }
                }
                else
                {
                    UserMessageManager.Notifier.ShowSnackbar(AppResources.UnableAddAttachment);
                }
            });

            // FileTypeHelper maps the extension to a file type; only PDF takes the thumbnail path.
            if (FileTypeHelper.ToEnum(attachment.FileExtension) == FileTypeEnum.Pdf)
            {
                await _equipmentAttachmentService.ExportPdfAsImage(attachment).RunOnThread();

                var thumbnailFileInfo = _equipmentAttachmentService.GetThumbnailFileInfo(attachment);

                _equipmentAttachmentMessagingService.BindAttachmentNameCancelled(async sender =>
                {
                    if (ShowAsPopup)
                    {
                        await _navigationManager.CloseLastPopupDisplayed();
                    }
                    else
                    {
                        await _navigationManager.ShowPrevious();
                    }

                    // The thumbnail is deleted together with the copied PDF, so a cancelled add
                    // removes both files.
                    thumbnailFileInfo.FullName.DeleteFile();

                    destinationFileInfo.FullName.DeleteFile();
                });

                // Without a thumbnail there is nothing to preview, so the attachment is saved
                // directly under its proposed name.
                if (thumbnailFileInfo.FullName.IsFileExists())
                {
                    await _navigationManager.ShowEquipmentAttachmentValidation(thumbnailFileInfo.FullName, attachmentName, Attachments.Select(p => p.Attachment).ToList(), ShowAsPopup);
                }
                else
                {
                    var resultStep6 = await AddAttachment(attachment);
                    if (!resultStep6)
                    {
                        UserMessageManager.Notifier.ShowSnackbar(AppResources.UnableAddAttachment);
                    }
                }
            }
            else
            {
                // Only the copied file has to be removed here, since no thumbnail was created.
                _equipmentAttachmentMessagingService.BindAttachmentNameCancelled(async sender =>
                {
                    if (ShowAsPopup)
                    {
                        await _navigationManager.CloseLastPopupDisplayed();
                    }
                    else
                    {
                        await _navigationManager.ShowPrevious();
                    }

                    destinationFileInfo.FullName.DeleteFile();
                });

                // For non-PDF files, the copied file itself is what the validation screen
                // previews.
                await _navigationManager.ShowEquipmentAttachmentValidation(destinationFileInfo.FullName, attachmentName, Attachments.Select(p => p.Attachment).ToList(), ShowAsPopup);
            }
        }

        /// <summary>
        /// The non-interactive counterpart of AddSingleFile. It copies the file, exports a
        /// thumbnail for PDFs and saves under the de-duplicated proposed name without any
        /// validation screen. The result is AddAttachment's boolean.
        /// </summary>
        protected override async Task<bool> AddFile(FileResult file)
        {
            var attachmentName = BuildAttachmentName(file.FileName.GetFileNameWithoutExtension());
            var fileExtension = file.FileName.GetExtension();

            var attachment = new CustomerEquipmentAttachmentInfo(Guid.NewGuid(), _customerId, _equipmentId, attachmentName, fileExtension);

            var destinationFileInfo = _equipmentAttachmentService.GetFileInfo(attachment);

            if (!destinationFileInfo.DirectoryName.IsDirectoryExists())
            {
                destinationFileInfo.DirectoryName.CreateDirectory();
            }

            var stream = await file.OpenReadAsync().RunOnThread();

            destinationFileInfo.FullName.WriteFile(stream);

            // For PDFs the thumbnail export runs before the save; both branches then save the same
            // way.
            if (FileTypeHelper.ToEnum(attachment.FileExtension) == FileTypeEnum.Pdf)
            {
                await _equipmentAttachmentService.ExportPdfAsImage(attachment).RunOnThread();

                return await AddAttachment(attachment);
            }

            return await AddAttachment(attachment);
        }

        /// <summary>
        /// The photo variant of AddSingleFile. The proposed name is the file name from the media
        /// path, not de-duplicated until the user confirms, and the confirm and cancel handlers
        /// work as for non-PDF files.
        /// </summary>
        protected override async Task AddSinglePhoto(Plugin.Media.Abstractions.MediaFile file)
        {
            var attachmentName = file.Path.GetFileNameWithoutExtension();
            var fileExtension = file.Path.GetExtension();

            var attachment = new CustomerEquipmentAttachmentInfo(Guid.NewGuid(), _customerId, _equipmentId, attachmentName, fileExtension);

            var destinationFileInfo = _equipmentAttachmentService.GetFileInfo(attachment);

            if (!destinationFileInfo.DirectoryName.IsDirectoryExists())
            {
                destinationFileInfo.DirectoryName.CreateDirectory();
            }

            destinationFileInfo.FullName.WriteFile(file.GetStream());

            // The source photo is deleted only after its stream has been written to the
            // destination, so just the stored copy remains.
            file.Path.DeleteFile();

            _equipmentAttachmentMessagingService.BindAttachmentNameConfirmed(async (sender, arg) =>
            {
                attachment.Name = BuildAttachmentName(arg);

                var resultStep6 = await AddAttachment(attachment);
                if (resultStep6)
                {
                    if (ShowAsPopup)
                    {
                        await _navigationManager.CloseLastPopupDisplayed();
                    }
                    else
                    {
                        await _navigationManager.ShowPrevious();
                    }
                }
                else
                {
                    UserMessageManager.Notifier.ShowSnackbar(AppResources.UnableAddAttachment);
                }
            });

            _equipmentAttachmentMessagingService.BindAttachmentNameCancelled(async sender =>
            {
                if (ShowAsPopup)
                {
                    await _navigationManager.CloseLastPopupDisplayed();
                }
                else
                {
                    await _navigationManager.ShowPrevious();
                }

                destinationFileInfo.FullName.DeleteFile();
            });

            await _navigationManager.ShowEquipmentAttachmentValidation(destinationFileInfo.FullName, attachment.Name, Attachments.Select(a => a.Attachment).ToList(), ShowAsPopup);
        }

        /// <summary>
        /// Saves a photo without a prompt. It copies the photo, deletes the source, and saves under
        /// the file name taken from the media path, returning AddAttachment's result.
        /// </summary>
        protected override async Task<bool> AddPhoto(Plugin.Media.Abstractions.MediaFile file)
        {
            var attachmentName = file.Path.GetFileNameWithoutExtension();
            var fileExtension = file.Path.GetExtension();

            var attachment = new CustomerEquipmentAttachmentInfo(Guid.NewGuid(), _customerId, _equipmentId, attachmentName, fileExtension);

            var destinationFileInfo = _equipmentAttachmentService.GetFileInfo(attachment);

            if (!destinationFileInfo.DirectoryName.IsDirectoryExists())
            {
                destinationFileInfo.DirectoryName.CreateDirectory();
            }

            destinationFileInfo.FullName.WriteFile(file.GetStream());

            file.Path.DeleteFile();

            return await AddAttachment(attachment);
        }

        /// <summary>
        /// Builds the record with an empty name and extension so the service can give the camera a
        /// destination. If the camera result is Left, nothing else happens. Otherwise the
        /// validation screen shows the path and suggested name from the result, and on confirmation
        /// the final name and the extension from the result are set before saving.
        /// </summary>
        private async Task TakePicture()
        {
            IsActionRunning = true;

            try
            {
                var attachment = new CustomerEquipmentAttachmentInfo(Guid.NewGuid(), _customerId, _equipmentId, string.Empty, string.Empty);

                var destinationFileInfo = _equipmentAttachmentService.GetFileInfo(attachment);

                var result = await CameraService.TakePicture(destinationFileInfo);
                if (result.IsLeft)
                {
                    // The early return still passes through finally, so IsActionRunning is reset.
                    return;
                }

                _equipmentAttachmentMessagingService.BindAttachmentNameConfirmed(async (sender, arg) =>
                {
                    attachment.Name = BuildAttachmentName(arg);
                    attachment.FileExtension = result.R.Item3;

                    var resultStep6 = await AddAttachment(attachment);
                    if (resultStep6)
                    {
                        if (ShowAsPopup)
                        {
                            await _navigationManager.CloseLastPopupDisplayed();
                        }
                        else
                        {
                            await _navigationManager.ShowPrevious();
                        }
                    }
                    else
                    {
                        UserMessageManager.Notifier.ShowSnackbar(AppResources.UnableAddAttachment);
                    }
                });

                _equipmentAttachmentMessagingService.BindAttachmentNameCancelled(async sender =>
                {
                    if (ShowAsPopup)
                    {
                        await _navigationManager.CloseLastPopupDisplayed();
                    }
                    else
                    {
                        await _navigationManager.ShowPrevious();
                    }

                    destinationFileInfo.FullName.DeleteFile();
                });

                await _navigationManager.ShowEquipmentAttachmentValidation(result.R.Item1, result.R.Item2, Attachments.Select(a => a.Attachment).ToList(), ShowAsPopup);
            }
            finally
            {
                IsActionRunning = false;
            }
        }

        /// <summary>
        /// Persists through the service first and changes the list only on success. It then appends
        /// the new item, refreshes HasAttachments and re-sorts, which leaves callers to decide only
        /// on navigation and error messages.
        /// </summary>
        private async Task<bool> AddAttachment(CustomerEquipmentAttachmentInfo attachment)
        {
            var resultStep1 = await _equipmentAttachmentService.New(attachment).RunOnThread();
            if (resultStep1)
            {
                Attachments.Add(_equipmentAttachmentViewModelFactory.CreateViewModel(attachment));

                HasAttachments = Attachments.Any();

                SortAttachments();

                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the name unchanged when no item has it (ignoring case), and otherwise the first
        /// free "name (i)". Example: with "Pump" and "Pump (1)" present, count is 1; i=1 finds
        /// "Pump (1)" taken, so i=2 returns "Pump (2)".
        /// </summary>
        private string BuildAttachmentName(string attachmentName)
        {
            if (!attachmentName.IsNullOrEmpty())
            {
                var count = Attachments.Count(attachment => attachment.Name.Equals(attachmentName, StringComparison.InvariantCultureIgnoreCase));
                if (count == 0)
                {
                    return attachmentName;
                }

                for (var i = 1; i <= count + 1; i++)
                {
                    var newAttachmentName = $"{attachmentName} ({i})";

                    var exists = Attachments.Any(attachment => attachment.Name.ToLowerInvariant().Equals(newAttachmentName, StringComparison.InvariantCultureIgnoreCase));
                    if (!exists)
                    {
                        return newAttachmentName;
                    }
                }

                // Reached only when every suffix from 1 to count+1 is already taken.
                return $"{attachmentName} ({count + 2})";
            }
            else
            {
                // An empty or null name falls back to the localized Untitled text. Here count uses
                // StartsWith, so it also includes the already suffixed "Untitled (n)" entries.
                var count = Attachments.Count(picture => picture.Name.StartsWith(AppResources.Untitled, StringComparison.InvariantCultureIgnoreCase));
                if (count == 0)
                {
                    return AppResources.Untitled;
                }

                for (var i = 1; i <= count + 1; i++)
                {
                    var newAttachmentName = $"{AppResources.Untitled} ({i})";

                    var exists = Attachments.Any(attachment => attachment.Name.ToLowerInvariant().Equals(newAttachmentName, StringComparison.InvariantCultureIgnoreCase));
                    if (!exists)
                    {
                        return newAttachmentName;
                    }
                }

                return $"{AppResources.Untitled} ({count + 2})";
            }
        }

        /// <summary>
        /// Sorts by Name with the default string comparison. ToList materializes the sorted copy
        /// first, so the query is not enumerating the collection that ResetContent replaces.
        /// </summary>
        private void SortAttachments()
        {
            Attachments.ResetContent(Attachments.OrderBy(a => a.Name).ToList());
        }

        /// <summary>
        /// Offers gallery or file explorer in an action sheet. The cancel choice and every other
        /// mapped value do nothing.
        /// </summary>
        private async Task PickFile()
        {
            var actions = new string[] { AppResources.ActionFromPhotoGallery, AppResources.ActionFromFileExplorer };

            var actionSheet = await UserMessageManager.Dialog.DisplayActionSheet(AppResources.SelectAttachments, AppResources.ActionNothing, null, actions);

            switch (ActionSheetHelper.Convert(actionSheet))
            {
                case ActionSheetEnum.PhotoGallery:
                    await PickPictures();
                    break;

                case ActionSheetEnum.FileExplorer:
                    await PickFiles();
                    break;

                case ActionSheetEnum.Camera:
                case ActionSheetEnum.Table:
                case ActionSheetEnum.Export:
                case ActionSheetEnum.Nothing:

                default:
                    break;
            }
        }

        /// <summary>
        /// Allowed pick types per platform: iOS uses uniform type identifiers and Android uses MIME
        /// types, both covering PDF, JPEG and PNG. A new dictionary is built on each access.
        /// </summary>
        protected override Dictionary<DevicePlatform, IEnumerable<string>> SupportedFiles =>
        new Dictionary<DevicePlatform, IEnumerable<string>>
        {
            { DevicePlatform.iOS, new[] { "com.adobe.pdf", "public.jpeg", "public.png" } },
            { DevicePlatform.Android, new[] { "application/pdf", "image/png", "image/jpg", "image/jpeg" } }
        };
    }
}
