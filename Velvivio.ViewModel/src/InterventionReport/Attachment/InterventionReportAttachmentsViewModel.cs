/*
 * Manages the attachment list of one intervention report: it loads the attachments, the user's
 * edit permission and the report's validation state, and lets the user add items from the camera,
 * gallery or file explorer. Every add first copies the source into the location the attachment
 * service gives for a new attachment id. Files are then either saved at once, or, for pictures,
 * saved only after a name arrives from the validation page through a name-confirmed subscription
 * made just before navigating there. Saving goes through AddAttachment, which registers the
 * attachment, regenerates the report PDF and refreshes the sorted collection and counters. Updates
 * and deletions published elsewhere patch the collection in place. Initialize must run first
 * because it sets the report id stamped on new attachments.
 */
using Velvivio.Model.Document.Attachment;
using Velvivio.Model.InterventionReport.Attachment;
using Velvivio.Model.User.AuthorizedAction;
using Velvivio.Resource;
using Velvivio.Service.InterventionReport;
using Velvivio.Service.InterventionReport.Attachment;
using Velvivio.Service.Media;
using Velvivio.Service.User;
using Velvivio.Service;
using Velvivio.Toolkit;
using Velvivio.Toolkit.ActionSheet;
using Velvivio.Toolkit.Command;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.Helper;
using Velvivio.Toolkit.UserMessage;
using Velvivio.ViewModel.Attachment;
using Velvivio.ViewModel.InterventionReport.Factory;
using Velvivio.ViewModel.Messaging.InterventionReport.Attachment;
using Velvivio.ViewModel.Messaging.InterventionReport.Attachment;
using Velvivio.ViewModel.Navigation;
using Velvivio.ViewModel.InterventionReport.Factory;
using MoreLinq;
using Plugin.Media.Abstractions;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Velvivio.ViewModel.InterventionReport.Attachment
{
    public class InterventionReportAttachmentsViewModel : AttachmentsViewModelBase<IInterventionReportAttachmentViewModel>, IInterventionReportAttachmentsViewModel
    {
        private bool _isActionRunning;
        private bool _hasAttachments;
        private string _countAttachments;
        private bool _isValidated;
        private bool _canManageAttachments;

        private readonly INavigationManager _navigationManager;
        private readonly IInterventionReportAttachmentViewModelFactory _attachmentViewModelFactory;
        private readonly IInterventionReportAttachmentMessagingService _attachmentMessagingService;
        private readonly IInterventionReportAttachmentService _attachmentService;
        private readonly IInterventionReportService _interventionReportService;
        private readonly IUserService _userService;

        /// <summary>
        /// Set by Initialize and copied into every attachment created afterwards.
        /// </summary>
        private Guid _interventionReportId;

        public InterventionReportAttachmentsViewModel(
            ICameraService cameraService,
            IFilePickerService filePickerService,
            IUserMessageManager userMessageManager,
            INavigationManager navigationManager,
            IInterventionReportAttachmentViewModelFactory attachmentViewModelFactory,
            IInterventionReportAttachmentMessagingService attachmentMessagingService,
            IInterventionReportAttachmentService attachmentService,
            IInterventionReportService interventionReportService,
            IUserService userService)
            : base(cameraService, filePickerService, userMessageManager)
        {
            _navigationManager = navigationManager;
            _attachmentViewModelFactory = attachmentViewModelFactory;
            _attachmentMessagingService = attachmentMessagingService;
            _attachmentService = attachmentService;
            _interventionReportService = interventionReportService;
            _userService = userService;
            Attachments = new ObservableCollection<IInterventionReportAttachmentViewModel>();

            _hasAttachments = false;
            _isActionRunning = false;
            _countAttachments = string.Empty;
            // Starting as validated and without permission keeps both add commands disabled until
            // Initialize has read the real values.
            _isValidated = true;
            _canManageAttachments = false;
            // Adding needs a writable configuration, no running action, an unvalidated report and
            // the edit permission; each of the matching setters calls ChangeCanExecute so the
            // buttons follow.
            TakePictureCommand = new AsyncCommand(TakePicture, () => !Configuration.IsReadonly && !IsActionRunning && !IsValidated && CanManageAttachments);
            PickFileCommand = new AsyncCommand(PickFile, () => !Configuration.IsReadonly && !IsActionRunning && !IsValidated && CanManageAttachments);

            // An update replaces the matching item at the same index, keeping its position without
            // re-sorting; an unknown id is ignored.
            attachmentMessagingService.BindAttachmentUpdated((sender, arg) =>
            {
                IInterventionReportAttachmentViewModel viewModel = Attachments.FirstOrDefault(x => x.Attachment.AttachmentId == arg.AttachmentId);
                if (viewModel is null)
                {
                    return;
                }

                int index = Attachments.IndexOf(viewModel);
                Attachments[index] = _attachmentViewModelFactory.CreateViewModel(arg);
            });

            // Counters are refreshed even when the deleted id is not in the list.
            attachmentMessagingService.BindAttachmentDeleted((sender, arg) =>
            {
                IInterventionReportAttachmentViewModel viewModel = Attachments.FirstOrDefault(a => a.Attachment.AttachmentId == arg.AttachmentId);
                if (viewModel != null)
                {
                    Attachments.Remove(viewModel);
                }

                HasAttachments = Attachments.Any();
                // An empty list shows an empty count string rather than "0".
                CountAttachments = Attachments.Count > 0 ? Attachments.Count.ToString() : string.Empty;
            });
        }

        public IAsyncCommand TakePictureCommand { get; }

        public IAsyncCommand PickFileCommand { get; }

        public override ObservableCollection<IInterventionReportAttachmentViewModel> Attachments { get; }

        public override bool IsActionRunning
        {
            get => _isActionRunning;
            protected set
            {
                _isActionRunning = value;
                RaisePropertyChanged(nameof(IsActionRunning));

                TakePictureCommand?.ChangeCanExecute();
                PickFileCommand?.ChangeCanExecute();
            }
        }

        public bool IsValidated
        {
            get => _isValidated;
            private set
            {
                _isValidated = value;
                RaisePropertyChanged(nameof(IsValidated));

                TakePictureCommand?.ChangeCanExecute();
                PickFileCommand?.ChangeCanExecute();
            }
        }

        public bool CanManageAttachments
        {
            get => _canManageAttachments;
            private set
            {
                _canManageAttachments = value;
                RaisePropertyChanged(nameof(CanManageAttachments));

                TakePictureCommand?.ChangeCanExecute();
                PickFileCommand?.ChangeCanExecute();
            }
        }

        public bool HasAttachments
        {
            get => _hasAttachments;
            private set
            {
                _hasAttachments = value;
                RaisePropertyChanged(nameof(HasAttachments));
            }
        }

        public string CountAttachments
        {
            get => _countAttachments;
            set
            {
                _countAttachments = value;
                RaisePropertyChanged(nameof(CountAttachments));
            }
        }

        public async Task Initialize(Guid interventionReportId)
        {
            // HasAttachments reads true while loading and is recomputed from the loaded list
            // below; IsActionRunning disables the add commands until the finally block.
            HasAttachments = true;
            IsActionRunning = true;

            try
            {
                _interventionReportId = interventionReportId;

                // Ensure connected user can manage attachments
                IEither<string, Model.User.IUser> connectedUserResult = await _userService.GetConnectedUser().RunOnThread();
                // If the user lookup fails, CanManageAttachments keeps its previous value, which
                // is false on first load.
                if (connectedUserResult.IsRight)
                {
                    CanManageAttachments = connectedUserResult.R.AuthorizedActions.Contains(UserAuthorizedActionEnum.EditAttachmentsInterventionsMobile);
                }

                IEither<string, Model.InterventionReport.IInterventionReport> interventionReportResult = await _interventionReportService.Get(interventionReportId).RunOnThread();
                // On a failed report lookup IsValidated also keeps its previous value, initially
                // true, so adding stays disabled.
                if (interventionReportResult.IsRight)
                {
                    IsValidated = interventionReportResult.R.IsValidated;
                }

                Attachments.Clear();

                foreach (IInterventionReportAttachmentInfo attachment in await _attachmentService.Get(interventionReportId).RunOnThread())
                {
                    IInterventionReportAttachmentViewModel attachmentViewModel = _attachmentViewModelFactory.CreateViewModel(attachment);
                    Attachments.Add(attachmentViewModel);
                }

                HasAttachments = Attachments.Any();
                CountAttachments = Attachments.Count > 0 ? Attachments.Count.ToString() : string.Empty;

                // Sorting runs after counting; it only reorders and does not change the count.
                SortAttachments();
            }
            finally
            {
                IsActionRunning = false;
            }
        }

        private void SortAttachments()
        {
            // ResetContent receives a name-ordered copy; OrderBy is stable, so equal names keep
            // their relative order.
            Attachments.ResetContent(Attachments.OrderBy(c => c.Name).ToList());
        }

        /// <summary>
        /// The proposed name is the file name without extension, made unique against the current
        /// list; the file is copied to its target before any save, so a picture whose naming is
        /// cancelled is removed by the validation page's cancel.
        /// </summary>
        protected override async Task AddSingleFile(FileResult file)
        {
            string attachmentName = BuildAttachmentName(IOHelper.GetFileNameWithoutExtension(file.FileName));

            string fileExtension = IOHelper.GetExtension(file.FileName);
            FileTypeEnum fileType = FileTypeHelper.ToEnum(fileExtension);

            InterventionReportAttachmentInfo attachment = new InterventionReportAttachmentInfo(Guid.NewGuid(), _interventionReportId, attachmentName, fileExtension, AttachmentDisplayTypeEnum.Thumbnail, FileTypeHelper.CanAddedInAppendix(fileType));
            FileInfo fileInfo = _attachmentService.GetFileInfo(attachment);

            if (!IOHelper.IsDirectoryExists(fileInfo.DirectoryName))
            {
                IOHelper.CreateDirectory(fileInfo.DirectoryName);
            }

            Stream stream = await file.OpenReadAsync().RunOnThread();
            IOHelper.WriteFile(fileInfo.FullName, stream);

            // Pictures go through the validation page; the handler is bound before navigating so
            // it is in place when Confirm publishes.
            if (attachment.FileType == FileTypeEnum.Picture)
            {
                _attachmentMessagingService.BindAttachmentNameConfirmed(async (sender, arg) =>
                {
                    // The confirmed name is passed through BuildAttachmentName again, so it gets a
                    // numeric suffix if it still matches an existing name ignoring case.
                    attachment.Name = BuildAttachmentName(arg);

                    if (await AddAttachment(attachment))
                    {
                        await _navigationManager.ShowEditInterventionReportAttachment(attachment, true);
                    }
                    else
                    {
                        UserMessageManager.Notifier.ShowSnackbar(AppResources.UnableAddAttachment);
                        // On a failed save the user is taken back off the validation page.
                        await _navigationManager.ShowPrevious();
                    }
                });

                // The validation page gets a snapshot of the current attachment infos for its
                // duplicate-name check.
                await _navigationManager.ShowInterventionReportAttachmentValidation(
                    fileInfo.FullName,
                    attachmentName,
                    fileType == FileTypeEnum.Picture,
                    Attachments.Select(p => p.Attachment).ToList());
            }
            else
            {
                // Non-picture files are saved immediately, and the edit page opens with false
                // where pictures pass true.
                if (await AddAttachment(attachment))
                {
                    await _navigationManager.ShowEditInterventionReportAttachment(attachment, false);
                }
                else
                {
                    UserMessageManager.Notifier.ShowSnackbar(AppResources.UnableAddAttachment);
                }
            }
        }

        /// <summary>
        /// Same copy as AddSingleFile but with no naming step; the result of AddAttachment tells
        /// the caller whether the save succeeded.
        /// </summary>
        protected override async Task<bool> AddFile(FileResult file)
        {
            string attachmentName = BuildAttachmentName(IOHelper.GetFileNameWithoutExtension(file.FileName));

            string fileExtension = IOHelper.GetExtension(file.FileName);
            FileTypeEnum fileType = FileTypeHelper.ToEnum(fileExtension);

            InterventionReportAttachmentInfo attachment = new InterventionReportAttachmentInfo(Guid.NewGuid(), _interventionReportId, attachmentName, fileExtension, AttachmentDisplayTypeEnum.Thumbnail, FileTypeHelper.CanAddedInAppendix(fileType));
            FileInfo fileInfo = _attachmentService.GetFileInfo(attachment);

            if (!IOHelper.IsDirectoryExists(fileInfo.DirectoryName))
            {
                IOHelper.CreateDirectory(fileInfo.DirectoryName);
            }

            Stream stream = await file.OpenReadAsync().RunOnThread();
            IOHelper.WriteFile(fileInfo.FullName, stream);

            return await AddAttachment(attachment);
        }

        /// <summary>
        /// The name here is taken from the media file path without BuildAttachmentName; uniqueness
        /// is applied only once the name comes back confirmed.
        /// </summary>
        protected override async Task AddSinglePhoto(MediaFile file)
        {
            string attachmentName = IOHelper.GetFileNameWithoutExtension(file.Path);

            string fileExtension = IOHelper.GetExtension(file.Path);

            // Photos are always marked as allowed in the appendix, whereas picked files ask
            // CanAddedInAppendix.
            InterventionReportAttachmentInfo attachment = new InterventionReportAttachmentInfo(Guid.NewGuid(), _interventionReportId, attachmentName, fileExtension, AttachmentDisplayTypeEnum.Thumbnail, true);
            FileInfo fileInfo = _attachmentService.GetFileInfo(attachment);

            if (!IOHelper.IsDirectoryExists(fileInfo.DirectoryName))
            {
                IOHelper.CreateDirectory(fileInfo.DirectoryName);
            }

            IOHelper.WriteFile(fileInfo.FullName, file.GetStream());
            // The media file at its original path is deleted once its content has been written to
            // the attachment location.
            IOHelper.DeleteFile(file.Path);

            _attachmentMessagingService.BindAttachmentNameConfirmed(async (sender, arg) =>
            {
                attachment.Name = BuildAttachmentName(arg);

                if (await AddAttachment(attachment))
                {
                    await _navigationManager.ShowEditInterventionReportAttachment(attachment, true);
                }
                else
                {
                    UserMessageManager.Notifier.ShowSnackbar(AppResources.UnableAddAttachment);
                    await _navigationManager.ShowPrevious();
                }
            });

            await _navigationManager.ShowInterventionReportAttachmentValidation(
                fileInfo.FullName,
                attachment.Name,
                true,
                Attachments.Select(p => p.Attachment).ToList());
        }

        /// <summary>
        /// Same copy and cleanup as AddSinglePhoto, but the photo is saved directly under its file
        /// name without a naming step.
        /// </summary>
        protected override async Task<bool> AddPhoto(MediaFile file)
        {
            string attachmentName = IOHelper.GetFileNameWithoutExtension(file.Path);

            string fileExtension = IOHelper.GetExtension(file.Path);

            InterventionReportAttachmentInfo attachment = new InterventionReportAttachmentInfo(Guid.NewGuid(), _interventionReportId, attachmentName, fileExtension, AttachmentDisplayTypeEnum.Thumbnail, true);
            FileInfo fileInfo = _attachmentService.GetFileInfo(attachment);

            if (!IOHelper.IsDirectoryExists(fileInfo.DirectoryName))
            {
                IOHelper.CreateDirectory(fileInfo.DirectoryName);
            }

            IOHelper.WriteFile(fileInfo.FullName, file.GetStream());
            IOHelper.DeleteFile(file.Path);

            return await AddAttachment(attachment);
        }

        /// <summary>
        /// The attachment is created with an empty name and extension only to obtain the target
        /// FileInfo for the camera; the extension is filled in from the third item of the camera
        /// result once the name is confirmed.
        /// </summary>
        private async Task TakePicture()
        {
            try
            {
                IsActionRunning = true;

                InterventionReportAttachmentInfo attachment = new InterventionReportAttachmentInfo(Guid.NewGuid(), _interventionReportId, string.Empty, string.Empty, AttachmentDisplayTypeEnum.Thumbnail, true);
                FileInfo fileInfo = _attachmentService.GetFileInfo(attachment);

                IRight<(string, string, string)> result = await CameraService.TakePicture(fileInfo);

                // On a Left result nothing is bound or shown, and the finally block still clears
                // the flag.
                if (result.IsLeft)
                {
                    return;
                }

                _attachmentMessagingService.BindAttachmentNameConfirmed(async (sender, arg) =>
                {
                    attachment.Name = BuildAttachmentName(arg);
                    attachment.FileExtension = result.R.Item3;

                    if (await AddAttachment(attachment))
                    {
                        await _navigationManager.ShowEditInterventionReportAttachment(attachment, true);
                    }
                    else
                    {
                        UserMessageManager.Notifier.ShowSnackbar(AppResources.UnableAddAttachment);
                        await _navigationManager.ShowPrevious();
                    }
                });

                // The first two result items are the path and the name for the validation page;
                // the finally block clears IsActionRunning as soon as navigation returns, not when
                // the name is confirmed.
                await _navigationManager.ShowInterventionReportAttachmentValidation(result.R.Item1, result.R.Item2, true, Attachments.Select(p => p.Attachment).ToList());
            }
            finally
            {
                IsActionRunning = false;
            }
        }

        /// <summary>
        /// Nothing changes when the service refuses the attachment; on success the PDF is
        /// regenerated before the collection and counters are updated, and the PDF result is not
        /// checked.
        /// </summary>
        private async Task<bool> AddAttachment(IInterventionReportAttachmentInfo attachment)
        {
            if (await _attachmentService.New(attachment).RunOnThread())
            {
                await _interventionReportService.GeneratePdf(attachment.InterventionReportId).RunOnThread();

                Attachments.Add(_attachmentViewModelFactory.CreateViewModel(attachment));

                HasAttachments = Attachments.Any();
                CountAttachments = Attachments.Count > 0 ? Attachments.Count.ToString() : string.Empty;

                SortAttachments();

                return true;
            }

            return false;
        }

        /// <summary>
        /// Names are made unique by appending " (n)". Example: with "Report" and "Report (1)"
        /// present, one exact match gives count 1; i=1 finds "Report (1)" taken, and i=2 returns
        /// "Report (2)".
        /// </summary>
        private string BuildAttachmentName(string attachmentName)
        {
            if (!attachmentName.IsNullOrEmpty())
            {
                int count = Attachments.Count(attachment => attachment.Name.Equals(attachmentName, StringComparison.InvariantCultureIgnoreCase));

                if (count == 0)
                {
                    return attachmentName;
                }

                // Trying count+1 suffixes searches past the number of colliding names; if every
                // candidate is taken, count+2 is used without checking it.
                for (int i = 1; i <= count + 1; i++)
                {
                    string newAttachmentName = $"{attachmentName} ({i})";

                    // The comparison already ignores case, so the ToLowerInvariant call does not
                    // change the result.
                    if (!Attachments.Any(attachment => attachment.Name.ToLowerInvariant().Equals(newAttachmentName, StringComparison.InvariantCultureIgnoreCase)))
                    {
                        return newAttachmentName;
                    }
                }

                return $"{attachmentName} ({count + 2})";
            }
            else
            {
                // An empty name counts every name that starts with the Untitled text. Example:
                // "Untitled" and "Untitled (1)" give count 2; i=1 is taken, so "Untitled (2)" is
                // returned.
                int count = Attachments.Count(attachmentViewModel => attachmentViewModel.Name.StartsWith(AppResources.Untitled, StringComparison.InvariantCultureIgnoreCase));

                if (count == 0)
                {
                    return AppResources.Untitled;
                }

                for (int i = 1; i <= count + 1; i++)
                {
                    string newAttachmentName = $"{AppResources.Untitled} ({i})";

                    if (!Attachments.Any(attachment => attachment.Name.ToLowerInvariant().Equals(newAttachmentName, StringComparison.InvariantCultureIgnoreCase)))
                    {
                        return newAttachmentName;
                    }
                }

                return $"{AppResources.Untitled} ({count + 2})";
            }
        }

        private async Task PickFile()
        {
            string[] buttons = { AppResources.ActionFromPhotoGallery, AppResources.ActionFromFileExplorer };

            // Only the gallery and file explorer are offered; dismissing the sheet, or any other
            // converted value, falls through to a case that does nothing.
            string buttonPressed = await UserMessageManager.Dialog.DisplayActionSheet(AppResources.SelectAttachments, AppResources.ActionNothing, null, buttons);

            switch (ActionSheetHelper.Convert(buttonPressed))
            {
                case ActionSheetEnum.ActionFromPhotoGallery:
                    await PickPictures();
                    break;
                case ActionSheetEnum.ActionFromFileExplorer:
                    await PickFiles();
                    break;
                case ActionSheetEnum.ActionFromCamera:
                    break;
                case ActionSheetEnum.ActionNothing:
                    break;
                case ActionSheetEnum.ActionToConfigure:
                    break;
                case ActionSheetEnum.Unknown:
                    break;

                default:
                    break;
            }
        }
    }
}
