/*
 * Manages the attachment list shown for one intervention. LoadAttachments fetches the connected
 * user and the intervention's attachments, wraps each in a view model from the factory, sorts them
 * by name and works out whether the user may edit. New attachments come from the camera, the photo
 * gallery or the file explorer. Each is copied to the path the attachment service gives for a
 * fresh Guid, registered through AddAttachment and then announced as an intervention update.
 * Messaging handlers bound in the constructor keep the list in step with attachments updated or
 * deleted elsewhere. The add paths read _intervention.Id, which only LoadAttachments sets.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Velvivio.Model.Intervention;
using Velvivio.Model.Intervention.Attachment;
using Velvivio.Model.User;
using Velvivio.Model.User.AuthorizedAction;
using Velvivio.Resource;
using Velvivio.Service.Intervention.Attachment;
using Velvivio.Service.Media;
using Velvivio.Service.Messaging.Intervention;
using Velvivio.Service.User;
using Velvivio.Toolkit;
using Velvivio.Toolkit.ActionSheet;
using Velvivio.Toolkit.Command;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.Helper;
using Velvivio.Toolkit.UserMessage;
using Velvivio.ViewModel.Attachment;
using Velvivio.ViewModel.Intervention.Factory;
using Velvivio.ViewModel.Messaging.Intervention.Attachment;
using Velvivio.ViewModel.Navigation;
using Plugin.Media.Abstractions;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Velvivio.ViewModel.Intervention.Detail
{
    public class InterventionDetailAttachmentsViewModel : AttachmentsViewModelBase<IInterventionAttachmentViewModel>,
        IInterventionDetailAttachmentsViewModel
    {
        private readonly IInterventionAttachmentService _attachmentService;
        private readonly IInterventionAttachmentMessagingService _attachmentMessagingService;
        private readonly IInterventionAttachmentViewModelFactory _attachmentViewModelFactory;
        private readonly IInterventionMessagingService _interventionMessagingService;
        private readonly INavigationManager _navigationManager;
        private readonly IUserService _userService;
        /// <summary>
        /// Filled by LoadAttachments and passed with _intervention to the factory for every
        /// attachment view model, including those built by the update handler; both are null until
        /// a load succeeds.
        /// </summary>
        private IUser _connectedUser;
        private bool _isActionRunning;
        private bool _canEditAttachments;
        private bool _hasAttachments;
        private string _countAttachments;
        private IIntervention _intervention;

        public InterventionDetailAttachmentsViewModel(
            ICameraService cameraService,
            IFilePickerService filePickerService,
            IUserService userService,
            IUserMessageManager userMessageManager,
            INavigationManager navigationManager,
            IInterventionAttachmentViewModelFactory attachmentViewModelFactory,
            IInterventionMessagingService interventionMessagingService,
            IInterventionAttachmentMessagingService attachmentMessagingService,
            IInterventionAttachmentService attachmentService) :
            base(cameraService, filePickerService, userMessageManager)
        {
            _userService = userService;
            _navigationManager = navigationManager;
            _interventionMessagingService = interventionMessagingService;
            _attachmentViewModelFactory = attachmentViewModelFactory;
            _attachmentService = attachmentService;
            _attachmentMessagingService = attachmentMessagingService;

            Attachments = new ObservableCollection<IInterventionAttachmentViewModel>();
            _hasAttachments = false;
            _isActionRunning = false;
            _countAttachments = string.Empty;

            // Both add commands can run only when the app configuration isn't read-only and
            // CanEditAttachments is true; the CanEditAttachments setter re-queries them whenever
            // the right changes.
            TakePictureCommand = new AsyncCommand(TakePicture, () => !Configuration.IsReadonly && CanEditAttachments);
            PickPictureCommand = new AsyncCommand(PickFile, () => !Configuration.IsReadonly && CanEditAttachments);
            ClosePopupCommand = new Command(navigationManager.ClosePopup);

            // An update for an id not in the list is ignored. A known one is replaced at the same
            // index by a fresh view model built from the message, and the list is re-sorted
            // because the new item's name sets its position.
            attachmentMessagingService.BindAttachmentUpdated((sender, arg) =>
            {
                var attachment = Attachments.FirstOrDefault(x => x.Attachment.AttachmentId == arg.AttachmentId);
                if (attachment == null)
                {
                    return;
                }

                var index = Attachments.IndexOf(attachment);
                if (index != -1)
                {
                    Attachments[index] =
                        _attachmentViewModelFactory.CreateViewModel(_connectedUser, _intervention, arg);
                }

                SortAttachments();
            });
            // The matching item is removed if present, but the counters are recomputed and the
            // intervention update is broadcast even when no item matched, so listeners refresh
            // either way.
            attachmentMessagingService.BindAttachmentDeleted((sender, arg) =>
            {
                var attachment = Attachments.FirstOrDefault(a => a.Attachment.AttachmentId == arg.AttachmentId);
                if (attachment != null)
                {
                    Attachments.Remove(attachment);
                }

                HasAttachments = Attachments.Any();
                CountAttachments = Attachments.Count > 0 ? Attachments.Count.ToString() : string.Empty;

                if (_intervention != null)
                {
                    interventionMessagingService.OnUpdateIntervention(this, _intervention);
                }
            });
        }

        public IAsyncCommand TakePictureCommand { get; }
        public IAsyncCommand PickPictureCommand { get; }
        public ICommand ClosePopupCommand { get; }

        public override ObservableCollection<IInterventionAttachmentViewModel> Attachments { get; }

        public override bool IsActionRunning
        {
            get => _isActionRunning;
            protected set
            {
                _isActionRunning = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Setting this calls ChangeCanExecute on both add commands, so their buttons enable or
        /// disable as soon as the rights are known after a load.
        /// </summary>
        public bool CanEditAttachments
        {
            get => _canEditAttachments;
            private set
            {
                _canEditAttachments = value;
                RaisePropertyChanged();
                TakePictureCommand?.ChangeCanExecute();
                PickPictureCommand?.ChangeCanExecute();
            }
        }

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
        /// Badge text: the attachment count as digits, for example "3", or an empty string when the
        /// list is empty rather than "0".
        /// </summary>
        public string CountAttachments
        {
            get => _countAttachments;
            set
            {
                _countAttachments = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Loads attachments for the given intervention and replaces the current list.
        /// IsActionRunning stays true for the whole load, and the finally block turns it off again
        /// even if a service call throws.
        /// </summary>
        public async Task LoadAttachments(IIntervention intervention)
        {
            // HasAttachments is forced true before loading, so the list counts as non-empty until
            // the real count is known; if getting the user fails it stays true over an empty list.
            HasAttachments = true;
            IsActionRunning = true;
            try
            {
                _intervention = intervention;
                // Cleared before the awaits, so items from a previously loaded intervention never
                // mix with the new ones.
                Attachments.Clear();
                var connectedUser = await _userService.GetConnectedUser().RunOnThread();
                // The user lookup returns an either-style result. Only the Right branch loads
                // anything; a Left result leaves the list empty and the edit right unchanged.
                if (connectedUser.IsRight)
                {
                    _connectedUser = connectedUser.R;
                    var attachments = await _attachmentService.GetByInterventionId(_intervention.Id).RunOnThread();
                    foreach (var attachment in attachments)
                    {
                        var viewModelAttachment =
                            _attachmentViewModelFactory.CreateViewModel(_connectedUser, _intervention, attachment);
                        Attachments.Add(viewModelAttachment);
                    }

                    HasAttachments = Attachments.Any();
                    CountAttachments = Attachments.Count > 0 ? Attachments.Count.ToString() : string.Empty;

                    // Editing is allowed with the attachment-edit right or when the connected user
                    // created the job.
                    CanEditAttachments =
                        _connectedUser.AuthorizedActions.Contains(UserAuthorizedActionEnum
                            .EditAttachmentsInterventionsMobile) ||
                        _intervention.Owner?.Id == _connectedUser.Id;

                    SortAttachments();
                }
            }
            finally
            {
                IsActionRunning = false;
            }
        }

        /// <summary>
        /// Single file with name confirmation: copies the picked file to the storage path of a new
        /// Guid-based attachment, then shows the validation popup with a de-duplicated name and the
        /// current attachments. The attachment is registered only when the name-confirmed message
        /// arrives, with the confirmed name de-duplicated again, after which one modal is closed. A
        /// refused save shows a snackbar.
        /// </summary>
        protected override async Task AddSingleFile(FileResult file)
        {
            var attachmentName = BuildAttachmentName(IOHelper.GetFileNameWithoutExtension(file.FileName));
            var extension = IOHelper.GetExtension(file.FileName);

            var attachment =
                new InterventionAttachmentInfo(System.Guid.NewGuid(), _intervention.Id, attachmentName, extension);
            var fileInfo = _attachmentService.GetFileInfo(attachment);

            // Creates the target folder on first use so WriteFile has a directory to write into.
            if (!IOHelper.IsDirectoryExists(fileInfo.DirectoryName))
            {
                IOHelper.CreateDirectory(fileInfo.DirectoryName);
            }

            var stream = await file.OpenReadAsync().RunOnThread();
            IOHelper.WriteFile(fileInfo.FullName, stream);

            _attachmentMessagingService.BindAttachmentNameConfirmed(async (sender, arg) =>
            {
                attachment.Name = BuildAttachmentName(arg);

                if (!await AddAttachment(attachment))
                {
                    UserMessageManager.Notifier.ShowSnackbar(AppResources.UnableAddAttachment);
                }

                await _navigationManager.ShowModalPrevious(1);
            });

            await _navigationManager.ShowInterventionAttachmentValidationPopup(fileInfo.FullName, attachmentName,
                Attachments.Select(p => p.Attachment).ToList());
        }
        
        /// <summary>
        /// Copies the file the same way as AddSingleFile but registers it at once under the
        /// de-duplicated file name, with no popup. The bool tells the caller whether the service
        /// accepted it.
        /// </summary>
        protected override async Task<bool> AddFile(FileResult file)
        {
            var attachmentName = BuildAttachmentName(IOHelper.GetFileNameWithoutExtension(file.FileName));
            var extension = IOHelper.GetExtension(file.FileName);

            var attachment =
                new InterventionAttachmentInfo(System.Guid.NewGuid(), _intervention.Id, attachmentName, extension);
            var fileInfo = _attachmentService.GetFileInfo(attachment);

            if (!IOHelper.IsDirectoryExists(fileInfo.DirectoryName))
            {
                IOHelper.CreateDirectory(fileInfo.DirectoryName);
            }

            var stream = await file.OpenReadAsync().RunOnThread();
            IOHelper.WriteFile(fileInfo.FullName, stream);
            return await AddAttachment(attachment);
        }

        /// <summary>
        /// Camera-media counterpart of AddSingleFile. The popup first gets the raw file name
        /// without de-duplication, and BuildAttachmentName is applied only to the name the user
        /// confirms.
        /// </summary>
        protected override async Task AddSinglePhoto(MediaFile file)
        {
            var attachmentName = IOHelper.GetFileNameWithoutExtension(file.Path);
            var extension = IOHelper.GetExtension(file.Path);

            var attachment =
                new InterventionAttachmentInfo(System.Guid.NewGuid(), _intervention.Id, attachmentName, extension);
            var fileInfo = _attachmentService.GetFileInfo(attachment);

            if (!IOHelper.IsDirectoryExists(fileInfo.DirectoryName))
            {
                IOHelper.CreateDirectory(fileInfo.DirectoryName);
            }

            IOHelper.WriteFile(fileInfo.FullName, file.GetStream());
            // Once the media has been copied into the attachment store, its source file at
            // file.Path is deleted.
            IOHelper.DeleteFile(file.Path);

            _attachmentMessagingService.BindAttachmentNameConfirmed(async (sender, arg) =>
            {
                attachment.Name = BuildAttachmentName(arg);

                if (!await AddAttachment(attachment))
                {
                    UserMessageManager.Notifier.ShowSnackbar(AppResources.UnableAddAttachment);
                }

                await _navigationManager.ShowModalPrevious(1);
            });

            await _navigationManager.ShowInterventionAttachmentValidationPopup(fileInfo.FullName, attachment.Name,
                Attachments.Select(p => p.Attachment).ToList());
        }

        /// <summary>
        /// Copies the media file, deletes the source and registers it at once under its raw file
        /// name, without the name de-duplication used on the file paths.
        /// </summary>
        protected override async Task<bool> AddPhoto(MediaFile file)
        {
            var attachmentName = IOHelper.GetFileNameWithoutExtension(file.Path);
            var extension = IOHelper.GetExtension(file.Path);

            var attachment =
                new InterventionAttachmentInfo(System.Guid.NewGuid(), _intervention.Id, attachmentName, extension);
            var fileInfo = _attachmentService.GetFileInfo(attachment);

            if (!IOHelper.IsDirectoryExists(fileInfo.DirectoryName))
            {
                IOHelper.CreateDirectory(fileInfo.DirectoryName);
            }

            IOHelper.WriteFile(fileInfo.FullName, file.GetStream());
            IOHelper.DeleteFile(file.Path);

            return await AddAttachment(attachment);
        }

        /// <summary>
        /// The attachment starts with an empty name and extension only to get a target FileInfo
        /// from the service for the camera to write to. A Left result from the camera ends here
        /// without a popup. From the Right tuple, Item1 and Item2 go to the popup as file path and
        /// proposed name, and Item3 becomes the extension once the name is confirmed.
        /// </summary>
        private async Task TakePicture()
        {
            IsActionRunning = true;
            try
            {
                var attachment =
                    new InterventionAttachmentInfo(System.Guid.NewGuid(), _intervention.Id, string.Empty, string.Empty);
                var fileInfo = _attachmentService.GetFileInfo(attachment);

                var result = await CameraService.TakePicture(fileInfo);
                if (result.IsLeft)
                {
                    return;
                }

                _attachmentMessagingService.BindAttachmentNameConfirmed(async (sender, arg) =>
                {
                    attachment.Name = BuildAttachmentName(arg);
                    attachment.FileExtension = result.R.Item3;

                    if (!await AddAttachment(attachment))
                    {
                        UserMessageManager.Notifier.ShowSnackbar(AppResources.UnableAddAttachment);
                    }

                    await _navigationManager.ShowModalPrevious(1);
                });

                await _navigationManager.ShowInterventionAttachmentValidationPopup(result.R.Item1, result.R.Item2,
                    Attachments.Select(p => p.Attachment).ToList());
            }
            finally
            {
                IsActionRunning = false;
            }
        }

        /// <summary>
        /// Persists the attachment through the service. Only on success does it add a view model,
        /// refresh HasAttachments and CountAttachments, re-sort and broadcast the intervention
        /// update. On failure the list is untouched and false is returned so the caller can report
        /// it.
        /// </summary>
        private async Task<bool> AddAttachment(IInterventionAttachmentInfo attachment)
        {
            var result = await _attachmentService.New(attachment).RunOnThread();
            if (result)
            {
                Attachments.Add(_attachmentViewModelFactory.CreateViewModel(_connectedUser, _intervention, attachment));
                HasAttachments = Attachments.Any();
                CountAttachments = Attachments.Count > 0 ? Attachments.Count.ToString() : string.Empty;

                SortAttachments();

                if (_intervention != null)
                {
                    _interventionMessagingService.OnUpdateIntervention(this, _intervention);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns a name that clashes with no existing attachment name, ignoring case. A given
        /// name is kept if it is free; otherwise the lowest free numbered suffix is used. With
        /// "Photo" and "Photo (1)" present, countTitle is 1, i=1 hits "Photo (1)" and i=2 returns
        /// "Photo (2)".
        /// </summary>
        private string BuildAttachmentName(string attachmentName)
        {
            if (!attachmentName.IsNullOrEmpty())
            {
                var countTitle = Attachments.Count(attachment =>
                    attachment.Name.Equals(attachmentName, System.StringComparison.InvariantCultureIgnoreCase));
                if (countTitle == 0)
                {
                    return attachmentName;
                }

                // Only suffixes 1 to countTitle + 1 are tried; if all are taken, the name falls
                // back to countTitle + 2 without a further check.
                for (var i = 1; i <= countTitle + 1; i++)
                {
                    var newAttachmentName = $"{attachmentName} ({i})";

                    if (!Attachments.Any(attachment =>
                        attachment.Name.ToLowerInvariant()
                            .Equals(newAttachmentName, System.StringComparison.InvariantCultureIgnoreCase)))
                    {
                        return newAttachmentName;
                    }
                }

                return $"{attachmentName} ({countTitle + 2})";
            }

            // A null or empty name uses the localized Untitled text, counting every name that
            // starts with it. For example, "Untitled" and "Untitled (1)" give a count of 2, i=1 is
            // taken, and "Untitled (2)" is returned.
            var countUntitled = Attachments.Count(attachement =>
                attachement.Name.StartsWith(AppResources.Untitled, System.StringComparison.InvariantCultureIgnoreCase));
            if (countUntitled == 0)
            {
                return AppResources.Untitled;
            }

            for (var i = 1; i <= countUntitled + 1; i++)
            {
                var newAttachmentName = $"{AppResources.Untitled} ({i})";

                if (!Attachments.Any(attachement =>
                    attachement.Name.ToLowerInvariant()
                        .Equals(newAttachmentName, System.StringComparison.InvariantCultureIgnoreCase)))
                {
                    return newAttachmentName;
                }
            }

            return $"{AppResources.Untitled} ({countUntitled + 2})";
        }

        /// <summary>
        /// Replaces the collection's contents with the items in ascending Name order. It runs after
        /// every load, add and update so the bound list stays sorted.
        /// </summary>
        private void SortAttachments()
        {
            Attachments.ResetContent(Attachments.OrderBy(c => c.Name).ToList());
        }

        /// <summary>
        /// Offers the photo gallery or the file explorer in an action sheet. The chosen label is
        /// converted to ActionSheetEnum: Button1 runs PickPictures, Button2 runs PickFiles, and any
        /// other value does nothing.
        /// </summary>
        private async Task PickFile()
        {
            var buttons = new[]
            {
                AppResources.ActionFromPhotoGallery, AppResources.ActionFromFileExplorer
            };

            var result = await UserMessageManager.Dialog.DisplayActionSheet(AppResources.SelectAttachments,
                AppResources.ActionNothing, null, buttons);

            switch (result.Convert())
            {
                case ActionSheetEnum.Button1:
                    await PickPictures();
                    break;
                case ActionSheetEnum.Button2:
                    await PickFiles();
                    break;
                case ActionSheetEnum.Button3:
                    break;
                case ActionSheetEnum.Button4:
                    break;
                case ActionSheetEnum.Button5:
                    break;
                case ActionSheetEnum.Button6:
                    break;
            }
        }
    }
}
