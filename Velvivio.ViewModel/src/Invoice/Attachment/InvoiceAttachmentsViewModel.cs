/*
 * Manages the attachment list of one invoice: Initialize reads the user's rights, the invoice
 * status and the stored attachments, and the list is kept sorted by name with HasAttachments and
 * CountAttachments derived from it. New files come from the camera, the gallery or the file
 * explorer, are written where the attachment service says, then are added at once or, for photos
 * and single PDFs, held until the validation page publishes a confirmed name. Adding stores the
 * attachment, regenerates the invoice PDF and resorts the list; update and delete messages patch
 * the list in place.
 */
using Velvivio.Model.Document.Attachment;
using Velvivio.Model.Invoice;
using Velvivio.Model.Invoice.Attachment;
using Velvivio.Model.Invoice.Status;
using Velvivio.Model.User;
using Velvivio.Model.User.AuthorizedAction;
using Velvivio.Resource;
using Velvivio.Service.Invoice;
using Velvivio.Service.Invoice.Attachment;
using Velvivio.Service.Media;
using Velvivio.Service.User;
using Velvivio.Toolkit.ActionSheet;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.Helper;
using Velvivio.ViewModel.Attachment;
using Velvivio.ViewModel.Invoice.Factory;
using Velvivio.ViewModel.Messaging.Invoice.Attachment;
using Velvivio.ViewModel.Navigation;
using Plugin.Media.Abstractions;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Velvivio.ViewModel.Invoice.Attachment
{
    public class InvoiceAttachmentsViewModel : AttachmentsViewModelBase<IInvoiceAttachmentViewModel>, IInvoiceAttachmentsViewModel
    {
        private readonly INavigationManager _navigationManager;
        private readonly IInvoiceAttachmentViewModelFactory _attachmentViewModelFactory;
        private readonly IInvoiceAttachmentMessagingService _attachmentMessagingService;
        private readonly IInvoiceAttachmentService _attachmentService;
        private readonly IInvoiceService _invoiceService;
        private readonly IUserService _userService;

        private bool _isActionRunning;
        private bool _hasAttachments;
        private string _countAttachments;
        /// <summary>
        /// Starts true, so the add commands stay disabled until Initialize finds an invoice whose
        /// status allows changes.
        /// </summary>
        private bool _isValitated;
        private bool _canManageAttachments;

        private Guid _invoiceId;

        public InvoiceAttachmentsViewModel(
            ICameraService cameraService,
            IFilePickerService filePickerService,
            Toolkit.UserMessage.IUserMessageManager userMessageManager,
            INavigationManager navigationManager,
            IInvoiceAttachmentViewModelFactory attachmentViewModelFactory,
            IInvoiceAttachmentMessagingService attachmentMessagingService,
            IInvoiceAttachmentService attachmentService,
            IInvoiceService invoiceService,
            Service.User.IUserService userService)
            : base(cameraService, filePickerService, userMessageManager)
        {
            _navigationManager = navigationManager;
            _attachmentViewModelFactory = attachmentViewModelFactory;
            _attachmentMessagingService = attachmentMessagingService;
            _attachmentService = attachmentService;
            _invoiceService = invoiceService;
            _userService = userService;

            Attachments = new System.Collections.ObjectModel.ObservableCollection<IInvoiceAttachmentViewModel>();
            _hasAttachments = false;
            _isActionRunning = false;
            _countAttachments = string.Empty;
            _isValitated = true;

            // Adding requires a writable configuration, no running action, an unvalidated invoice
            // and the right to manage invoices; the setters of the last three raise
            // ChangeCanExecute on both commands.
            TakePictureCommand = new Toolkit.Command.AsyncCommand(TakePicture, () => !Configuration.IsReadonly && !IsActionRunning && !IsValidated && CanManageAttachments);
            PickFileCommand = new Toolkit.Command.AsyncCommand(PickFile, () => !Configuration.IsReadonly && !IsActionRunning && !IsValidated && CanManageAttachments);

            // Replaces the matching item with a fresh view model built from the message argument
            // at the same position; the list is not resorted, and an unknown AttachmentId is
            // ignored.
            attachmentMessagingService.BindAttachmentUpdated((sender, arg) =>
             {
                 var attachment = Attachments.FirstOrDefault(x => x.Attachment.AttachmentId == arg.AttachmentId);
                 if (attachment == null) { return; }

                 var index = Attachments.IndexOf(attachment);

                 if (index != -1)
                 {
                     Attachments[index] = _attachmentViewModelFactory.CreateViewModel(arg);
                 }
             });

            // HasAttachments and CountAttachments are recomputed whether or not an item matched.
            attachmentMessagingService.BindAttachmentDeleted((sender, arg) =>
            {
                var attachment = Attachments.FirstOrDefault(a => a.Attachment.AttachmentId == arg.AttachmentId);
                if (attachment != null)
                {
                    Attachments.Remove(attachment);
                }

                HasAttachments = Attachments.Any();
                CountAttachments = Attachments.Count > 0 ? Attachments.Count.ToString() : string.Empty;
            });
        }

        public Toolkit.Command.IAsyncCommand TakePictureCommand { get; }

        public Toolkit.Command.IAsyncCommand PickFileCommand { get; }

        public override System.Collections.ObjectModel.ObservableCollection<IInvoiceAttachmentViewModel> Attachments { get; }

        public override bool IsActionRunning
        {
            get { return _isActionRunning; }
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
            get { return _isValitated; }
            private set
            {
                _isValitated = value;
                RaisePropertyChanged(nameof(IsValidated));
                TakePictureCommand?.ChangeCanExecute();
                PickFileCommand?.ChangeCanExecute();
            }
        }

        public bool CanManageAttachments
        {
            get { return _canManageAttachments; }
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
            get { return _hasAttachments; }
            private set
            {
                _hasAttachments = value;
                RaisePropertyChanged(nameof(HasAttachments));
            }
        }

        public string CountAttachments
        {
            get { return _countAttachments; }
            set
            {
                _countAttachments = value;
                RaisePropertyChanged(nameof(CountAttachments));
            }
        }

        /// <summary>
        /// HasAttachments reads true while loading and IsActionRunning blocks the add commands; the
        /// finally block clears IsActionRunning even if a service call throws.
        /// </summary>
        public async Task Initialize(Guid invoiceId)
        {
            HasAttachments = true;
            IsActionRunning = true;

            try
            {
                _invoiceId = invoiceId;

                // Check if user can manage attachments
                var userResponse = await _userService.GetConnectedUser().RunOnThread();
                // If the user cannot be fetched, CanManageAttachments keeps its earlier value,
                // which is false for a new instance.
                if (userResponse.IsRight)
                {
                    CanManageAttachments = userResponse.R.AuthorizedActions.Contains(UserAuthorizedActionEnum.ManageInvoices);
                }

                // Get invoice
                var invoiceResponse = await _invoiceService.Get(invoiceId).RunOnThread();
                if (invoiceResponse.IsRight)
                {
                    // Only InProgress and ToCharge leave the invoice open to new attachments; any
                    // other status counts as validated. If the invoice cannot be read, IsValidated
                    // keeps its earlier value.
                    IsValidated = invoiceResponse.R.Status switch
                    {
                        InvoiceStatusEnum.InProgress or InvoiceStatusEnum.ToCharge => false,
                        _ => true
                    };
                }

                // Get and instanciate attachments
                Attachments.Clear();
                // The list is cleared first so that calling Initialize again does not duplicate
                // entries.
                foreach (var attachmentItem in await _attachmentService.Get(invoiceId).RunOnThread())
                {
                    var attachmentViewModel = _attachmentViewModelFactory.CreateViewModel(attachmentItem);
                    Attachments.Add(attachmentViewModel);
                }

                HasAttachments = Attachments.Any();
                // An empty list shows an empty count rather than 0; with three attachments the
                // text is 3.
                CountAttachments = Attachments.Count > 0 ? Attachments.Count.ToString() : string.Empty;

                SortAttachments();
            }
            finally
            {
                IsActionRunning = false;
            }
        }

        private void SortAttachments()
        {
            // ResetContent replaces the contents with the items ordered by Name under the default
            // string comparison.
            Attachments.ResetContent(Attachments.OrderBy(c => c.Name).ToList());
        }

        protected override async Task AddSingleFile(FileResult file)
        {
            // Build name
            var attachmentName = file.FileName.GetFileNameWithoutExtension();
            // Deduplicated against the current list before writing, so picking scan.pdf while an
            // attachment named scan exists gives scan (1).
            attachmentName = BuildAttachmentName(attachmentName);

            // Get extension and file type
            var extension = file.FileName.GetExtension();
            // The file type derived from the extension decides the appendix flag passed to the new
            // attachment.
            var fileType = FileTypeHelper.ToEnum(extension);

            // Add invoice attachments
            var attachment = new InvoiceAttachmentInfo(Guid.NewGuid(), _invoiceId, attachmentName, extension, AttachmentDisplayTypeEnum.Thumbnail, FileTypeHelper.CanAddedInAppendix(fileType));

            // Write file
            var file_info = _attachmentService.GetFileInfo(attachment);
            // GetFileInfo gives the storage location for the new attachment id; its directory is
            // created when missing so WriteFile has a place to write.
            if (!file_info.DirectoryName.IsDirectoryExists())
            {
                file_info.DirectoryName.CreateDirectory();
            }

            var inputStream = await file.OpenReadAsync().RunOnThread();
            file_info.FullName.WriteFile(inputStream);

            // PDFs go through the name validation page first; other files are stored at once and
            // opened in the edit page with false as the second argument.
            if (attachment.FileType == FileTypeEnum.Pdf)
            {
                // The handler is bound before navigating, as the validation page publishes the
                // name only on confirmation; the confirmed name is deduplicated again against the
                // list as it is at that moment.
                _attachmentMessagingService.BindAttachmentNameConfirmed(async (sender, arg) =>
                {
                    attachment.Name = BuildAttachmentName(arg);
                    if (await AddAttachment(attachment))
                    {
                        await _navigationManager.ShowEditInvoiceAttachment(attachment, true);
                    }
                    else
                    {
                        // On failure the snackbar is shown and going back one page leaves the
                        // validation page.
                        UserMessageManager.Notifier.ShowSnackbar(AppResources.UnableAddAttachment);
                        await _navigationManager.ShowPrevious(1);
                    }
                });
                await _navigationManager.ShowInvoiceAttachmentValidation(file_info.FullName, attachmentName, fileType == FileTypeEnum.Pdf, Attachments.Select(p => p.Attachment).ToList());
            }
            else
            {
                if (await AddAttachment(attachment))
                {
                    await _navigationManager.ShowEditInvoiceAttachment(attachment, false);
                }
                else
                {
                    UserMessageManager.Notifier.ShowSnackbar(AppResources.UnableAddAttachment);
                }
            }
        }

        /// <summary>
        /// Same preparation as AddSingleFile without the validation page or navigation: the file is
        /// written and added at once, and AddAttachment's result is returned.
        /// </summary>
        protected override async Task<bool> AddFile(FileResult file)
        {
            // Build name
            var attachmentName = file.FileName.GetFileNameWithoutExtension();
            attachmentName = BuildAttachmentName(attachmentName);


            // Get extension and file type
            var extension = file.FileName.GetExtension();
            var fileType = FileTypeHelper.ToEnum(extension);

            // Add invoice attachments
            var attachment = new InvoiceAttachmentInfo(Guid.NewGuid(), _invoiceId, attachmentName, extension, AttachmentDisplayTypeEnum.Thumbnail, FileTypeHelper.CanAddedInAppendix(fileType));

            // Write file
            var file_info = _attachmentService.GetFileInfo(attachment);
            if (!file_info.DirectoryName.IsDirectoryExists())
            {
                file_info.DirectoryName.CreateDirectory();
            }

            var inputStream = await file.OpenReadAsync().RunOnThread();
            file_info.FullName.WriteFile(inputStream);
            return await AddAttachment(attachment);
        }

        /// <summary>
        /// The photo keeps its file name here and BuildAttachmentName runs only when the name is
        /// confirmed; the appendix flag is passed as true.
        /// </summary>
        protected override async Task AddSinglePhoto(MediaFile file)
        {
            // Build name
            var attachmentName = file.Path.GetFileNameWithoutExtension();


            // Get extension
            var extension = file.Path.GetExtension();

            // Add invoice attachments
            var attachment = new InvoiceAttachmentInfo(Guid.NewGuid(), _invoiceId, attachmentName, extension, AttachmentDisplayTypeEnum.Thumbnail, true);

            // Write file
            var file_info = _attachmentService.GetFileInfo(attachment);
            if (!file_info.DirectoryName.IsDirectoryExists())
            {
                file_info.DirectoryName.CreateDirectory();
            }

            // The stream is copied to the attachment location and the source file at file.Path is
            // then deleted, leaving only the stored copy.
            file_info.FullName.WriteFile(file.GetStream());
            file.Path.DeleteFile();

            _attachmentMessagingService.BindAttachmentNameConfirmed(async (sender, arg) =>
            {
                attachment.Name = BuildAttachmentName(arg);
                if (await AddAttachment(attachment))
                {
                    await _navigationManager.ShowEditInvoiceAttachment(attachment, true);
                }
                else
                {
                    UserMessageManager.Notifier.ShowSnackbar(AppResources.UnableAddAttachment);
                    await _navigationManager.ShowPrevious(1);
                }
            });

            // The validation page gets the stored copy's path, the name not yet deduplicated, true
            // for a picture and the attachment infos used to detect clashes.
            await _navigationManager.ShowInvoiceAttachmentValidation(file_info.FullName, attachment.Name, true, Attachments.Select(p => p.Attachment).ToList());

        }

        /// <summary>
        /// Like AddSinglePhoto without the validation step: the photo is stored and added under its
        /// file name, and AddAttachment's result is returned.
        /// </summary>
        protected override async Task<bool> AddPhoto(MediaFile file)
        {
            // Build name
            var attachmentName = file.Path.GetFileNameWithoutExtension();


            // Get extension
            var extension = file.Path.GetExtension();

            // Add invoice attachments
            var attachment = new InvoiceAttachmentInfo(Guid.NewGuid(), _invoiceId, attachmentName, extension, AttachmentDisplayTypeEnum.Thumbnail, true);

            // Write file
            var file_info = _attachmentService.GetFileInfo(attachment);
            if (!file_info.DirectoryName.IsDirectoryExists())
            {
                file_info.DirectoryName.CreateDirectory();
            }

            file_info.FullName.WriteFile(file.GetStream());
            file.Path.DeleteFile();
            return await AddAttachment(attachment);
        }

        private async Task TakePicture()
        {
            IsActionRunning = true;

            try
            {
                // Add invoice attachments
                var attachment = new InvoiceAttachmentInfo(Guid.NewGuid(), _invoiceId, string.Empty, string.Empty, AttachmentDisplayTypeEnum.Thumbnail, true);

                // Write file
                var file_info = _attachmentService.GetFileInfo(attachment);
                // The attachment has an empty name and extension at this point; the camera service
                // gets its file info, and the extension is filled in from the capture result once
                // the name is confirmed.
                var result = await CameraService.TakePicture(file_info);

                // A Left result ends the method without binding a handler or navigating; the
                // finally block still clears IsActionRunning.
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
                        await _navigationManager.ShowEditInvoiceAttachment(attachment, true);
                    }
                    else
                    {
                        UserMessageManager.Notifier.ShowSnackbar(AppResources.UnableAddAttachment);
                        await _navigationManager.ShowPrevious(1);
                    }
                });

                // Item1 is passed as the file path and Item2 as the proposed name; IsActionRunning
                // stays true until this navigation call returns.
                await _navigationManager.ShowInvoiceAttachmentValidation(result.R.Item1, result.R.Item2, true, Attachments.Select(p => p.Attachment).ToList());
            }
            finally
            {
                IsActionRunning = false;
            }
        }

        /// <summary>
        /// Only when the service accepts the attachment are the invoice PDF regenerated, its view
        /// model appended, the derived properties updated and the list resorted; on false the list
        /// is left unchanged, and the GeneratePdf result is not checked.
        /// </summary>
        private async Task<bool> AddAttachment(IInvoiceAttachmentInfo attachment)
        {
            if (await _attachmentService.New(attachment).RunOnThread())
            {
                // Generate PDF
                await _invoiceService.GeneratePdf(attachment.InvoiceId).RunOnThread();

                Attachments.Add(_attachmentViewModelFactory.CreateViewModel(attachment));
                HasAttachments = Attachments.Any();
                CountAttachments = Attachments.Count > 0 ? Attachments.Count.ToString() : string.Empty;
                SortAttachments();

                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns a name no current attachment uses, compared case-insensitively. A non-empty name
        /// counts its exact matches and, if any, tries suffixes (1) to (count + 1): with Scan and
        /// Scan (1) present, count is 1, Scan (1) is taken and Scan (2) is returned.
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

                    if (!Attachments.Any(attachment => attachment.Name.ToLowerInvariant().Equals(newAttachmentName, StringComparison.InvariantCultureIgnoreCase)))
                    {
                        return newAttachmentName;
                    }
                }

                // Reached only when every suffixed name tried is taken; this result is not checked
                // against the list.
                return $"{attachmentName} ({count + 2})";
            }
            else
            {
                // A null or empty name falls back to the Untitled resource and counts every name
                // starting with it, so with Untitled and Untitled (1) present count is 2, (1) is
                // found taken and Untitled (2) is returned.
                var count = Attachments.Count(attachement => attachement.Name.StartsWith(AppResources.Untitled, StringComparison.InvariantCultureIgnoreCase));
                if (count == 0)
                {
                    return AppResources.Untitled;
                }

                for (var i = 1; i <= count + 1; i++)
                {
                    var newAttachmentName = $"{AppResources.Untitled} ({i})";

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
            // The gallery option is listed before the file explorer, matching the Action1 and
            // Action2 cases; cancelling or any other result does nothing.
            var result = ActionSheetHelper.Convert(await UserMessageManager.Dialog.DisplayActionSheet(AppResources.SelectAttachments, AppResources.ActionNothing, null, AppResources.ActionFromPhotoGallery, AppResources.ActionFromFileExplorer));

            switch (result)
            {
                case Toolkit.ActionSheet.ActionSheetEnum.Action1:
                    await PickPictures();
                    break;
                case Toolkit.ActionSheet.ActionSheetEnum.Action2:
                    await PickFiles();
                    break;
                default:
                    break;
            }
        }
    }
}
