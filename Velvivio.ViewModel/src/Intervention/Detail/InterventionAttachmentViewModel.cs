/*
 * Presents one intervention attachment as a tappable item whose actions come from an action sheet.
 * DisplayAction builds the buttons from the read-only configuration, the connected user's rights
 * or ownership of the intervention, and the file type, then runs the chosen action. Show opens a
 * local copy through the launcher and downloads it first when missing. Update and content editing
 * open navigation popups, and Delete asks for confirmation and reports the deletion through the
 * attachment messaging service. Content editing reads the file through ReadContent and binds,
 * through ListeningUpdateContent, a handler that writes the edited stream back. Each long
 * operation shows a spinner that a finally block dismisses.
 */
using Velvivio.Model.Document.Attachment;
using Velvivio.Model.Intervention;
using Velvivio.Model.Intervention.Attachment;
using Velvivio.Model.User;
using Velvivio.Model.User.AuthorizedAction;
using Velvivio.Resource;
using Velvivio.Service;
using Velvivio.Service.Intervention.Attachment;
using Velvivio.Toolkit;
using Velvivio.Toolkit.ActionSheet;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.Helper;
using Velvivio.Toolkit.UserMessage;
using Velvivio.ViewModel.Messaging.ActionInProgress;
using Velvivio.ViewModel.Messaging.Attachment;
using Velvivio.ViewModel.Messaging.Intervention.Attachment;
using Velvivio.ViewModel.Navigation;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Velvivio.ViewModel.Intervention.Detail
{
    public class InterventionAttachmentViewModel : IInterventionAttachmentViewModel
    {
        public InterventionAttachmentViewModel(
            ILauncherService launcherService,
            IInterventionAttachmentService attachmentService,
            IInterventionAttachmentMessagingService interventionAttachmentMessagingService,
            IAttachmentMessagingService attachmentMessagingService,
            IActionInProgressMessagingService actionInProgressMessagingService,
            IUserMessageManager userMessageManager,
            INavigationManager navigationManager,
            IUser connectedUser,
            IIntervention intervention,
            IInterventionAttachmentInfo attachment
        )
        {
            _launcherService                   = launcherService;
            _attachmentService                 = attachmentService;
            _interventionAttachmentMessagingService = interventionAttachmentMessagingService;
            _attachmentMessagingService        = attachmentMessagingService;
            _actionInProgressMessagingService = actionInProgressMessagingService;
            _navigationManager                 = navigationManager;
            _userMessageManager                = userMessageManager;
            _connectedUser                     = connectedUser;
            _intervention                      = intervention;
            Attachment                         = attachment;
        }

        public IInterventionAttachmentInfo Attachment { get; }

        private readonly ILauncherService _launcherService;
        private readonly IInterventionAttachmentService _attachmentService;
        private readonly IInterventionAttachmentMessagingService _interventionAttachmentMessagingService;
        private readonly IAttachmentMessagingService _attachmentMessagingService;
        private readonly IActionInProgressMessagingService _actionInProgressMessagingService;
        private readonly IUserMessageManager _userMessageManager;
        private readonly INavigationManager _navigationManager;
        private readonly IUser _connectedUser;
        private readonly IIntervention _intervention;
        /// <summary>
        /// File types listed here get the edit-content button. DisplayAction also checks for Pdf
        /// itself before editing, so both places decide whether editing runs.
        /// </summary>
        private readonly List<FileTypeEnum> _editingSupportedFileType
            = new List<FileTypeEnum> { FileTypeEnum.Pdf };

        public string Name => Attachment.Name;

        public string Icon => FileTypeHelper.AsIcon(Attachment.FileType);

        public async Task DisplayAction()
        {
            // The sheet returns the tapped label, which ActionSheetHelper.Convert maps to an
            // ActionSheetEnum. A result that matches no case below, such as the ActionNothing
            // choice, falls through the switch and does nothing.
            var buttons            = CreateButtonsAction(Attachment.FileType);
            var actionSheetEnum = ActionSheetHelper.Convert(
                await _userMessageManager.Dialog.DisplayActionSheet(
                    AppResources.Attachment,
                    AppResources.ActionNothing,
                    null,
                    buttons
                )
            );

            switch (actionSheetEnum)
            {
                case ActionSheetEnum.Show:
                    // Show first looks for a copy at the path the service reports, so an already
                    // stored file opens without downloading again.
                    var fileInfo = _attachmentService.GetFileInfo(Attachment);
                    if (IOHelper.IsFileExists(fileInfo.FullName))
                    {
                        var isOpened = await _launcherService.OpenAsync(Name, fileInfo.FullName);
                        // A failed open is reported only on iOS; on other platforms a false result
                        // from OpenAsync is silent.
                        if (Device.RuntimePlatform == "iOS" && isOpened == false)
                        {
                            _userMessageManager.Notifier.ShowToast(AppResources.UnableOpenFile);
                        }
                    }
                    else
                    {
                        // The finally block dismisses this spinner even if SaveAttachment throws.
                        // The exception still leaves DisplayAction.
                        _userMessageManager.Notifier.ShowSpinner(AppResources.DownloadingFileProgress);
                        try
                        {
                            var saveFile = await _attachmentService.SaveAttachment(Attachment)
                                                                   .RunOnThread();
                            // IsRight marks a successful save, and R is the saved file's path
                            // handed to the launcher.
                            if (saveFile.IsRight)
                            {
                                var isOpened = await _launcherService.OpenAsync(Name, saveFile.R);
                                if (Device.RuntimePlatform == "iOS" && isOpened == false)
                                {
                                    _userMessageManager.Notifier.ShowToast(AppResources.UnableOpenFile);
                                }
                            }
                            else
                            {
                                _userMessageManager.Notifier.ShowSnackbar(AppResources.UnableShowAttachment);
                            }
                        }
                        finally
                        {
                            _userMessageManager.Notifier.Dismiss();
                        }
                    }
                    break;
                case ActionSheetEnum.Update:
                    await _navigationManager.ShowEditInterventionAttachmentPopup(Attachment);
                    break;
                case ActionSheetEnum.EditContent:
                    if (Attachment.FileType == FileTypeEnum.Pdf)
                    {
                        // ReadContent returns Left on any failure. An empty Right stream gets the
                        // same unreadable alert as a failure.
                        var result = await ReadContent();
                        if (result.IsRight)
                        {
                            if(result.R.IsEmpty())
                            {
                                await _userMessageManager.Dialog.DisplayAlert(
                                    AppResources.Attachment,
                                    AppResources.UnableReadAttachment,
                                    AppResources.Ok
                                );
                            }
                            else
                            {
                                // The handler is bound before the editor opens, so content saved
                                // from the editor reaches ReplaceAttachment for this attachment.
                                ListeningUpdateContent();
                                await _navigationManager.ShowEditAttachmentContentPdf(result.R, true);
                            }
                        }
                        else
                        {
                            await _userMessageManager.Dialog.DisplayAlert(
                                AppResources.Attachment,
                                AppResources.UnableReadAttachment,
                                AppResources.Ok
                            );
                        }
                    }
                    else
                    {
                        await _userMessageManager.Dialog.DisplayAlert(
                            AppResources.Attachment,
                            AppResources.ContentEditingNotSupported,
                            AppResources.Ok
                        );
                    }
                    break;
                case ActionSheetEnum.Delete:
                    // Deletion runs only when the user answers Ok. Cancel leaves the attachment
                    // untouched and shows nothing.
                    if (await _userMessageManager.Dialog.DisplayAlert(
                            AppResources.Attachment,
                            AppResources.ConfirmDeleteAttachment,
                            AppResources.Ok,
                            AppResources.Cancel
                        )
                    )
                    {
                        _userMessageManager.Notifier.ShowSpinner(AppResources.DeletingFileProgress);
                        try
                        {
                            var isDeleted = await _attachmentService.Delete(Attachment)
                                                                    .RunOnThread();
                            if (isDeleted)
                            {
                                // This view model is passed as the sender. Removing the item from
                                // any list is left to whoever handles OnAttachmentDeleted.
                                _interventionAttachmentMessagingService.OnAttachmentDeleted(
                                    this,
                                    Attachment
                                );
                            }
                            else
                            {
                                _userMessageManager.Notifier.ShowSnackbar(AppResources.UnableDeleteAttachment);
                            }
                        }
                        finally
                        {
                            _userMessageManager.Notifier.Dismiss();
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// The bound handler replaces the stored attachment with the edited stream. On success it
        /// closes the last popup, which is the editor opened from DisplayAction. On failure the
        /// popup stays open, because CloseLastPopupDisplayed runs only on success.
        /// </summary>
        private void ListeningUpdateContent()
        {
            _attachmentMessagingService.BindUpdateContent(
                async (_, stream) =>
                {
                    if (await _attachmentService.ReplaceAttachment(Attachment, stream)
                                                .RunOnThread())
                    {
                        await _navigationManager.CloseLastPopupDisplayed();
                    }
                    else
                    {
                        // On failure the handler is bound again before the error is reported, so a
                        // new content update is handled by the same replace logic.
                        ListeningUpdateContent();
                        // Sending false ends the in-progress state that the edit flow signalled,
                        // so the screen no longer waits on this failed save.
                        _actionInProgressMessagingService.OnAction(this, false);
                        await _userMessageManager.Dialog.DisplayAlert(
                            AppResources.Attachment,
                            AppResources.UnableReplaceAttachment,
                            AppResources.Ok
                        );
                    }
                }
            );
        }

        /// <summary>
        /// Read-only configuration or a null connected user limits the sheet to Show. Otherwise, a
        /// user holding EditAttachmentsInterventionsMobile or owning the intervention gets Show,
        /// Update, Edit content and Delete in that order, with Edit content only for types in
        /// _editingSupportedFileType. Anyone else gets only Show. For example, the owner sees four
        /// buttons for a PDF, three for another type, and one once Configuration.IsReadonly is set.
        /// </summary>
        private string[] CreateButtonsAction(FileTypeEnum fileType)
        {
            if (!Configuration.IsReadonly && _connectedUser != null)
            {
                if (_connectedUser.AuthorizedActions.Contains(
                        UserAuthorizedActionEnum.EditAttachmentsInterventionsMobile
                    )
                 || _intervention.Owner?.Id == _connectedUser.Id)
                {
                    return new List<string>()
                          .Append(
                               new[]
                               {
                                   AppResources.ActionShowAttachment,
                                   AppResources.ActionUpdateAttachment,
                               }
                           )
                          .AppendIf(
                               _editingSupportedFileType.Contains(fileType),
                               AppResources.ActionEditAttachmentContent
                           )
                          .Append(AppResources.ActionDeleteAttachment)
                          .ToArray();
                }
            }

            return new[] { AppResources.ActionShowAttachment };
        }

        /// <summary>
        /// Saves the attachment through the service and copies the saved file into memory. If
        /// saving does not succeed, it falls back to the copy at the GetFileInfo path. It returns
        /// Left when neither works or when any step throws, and the spinner is dismissed in every
        /// case.
        /// </summary>
        private async Task<IRight<MemoryStream>> ReadContent()
        {
            try
            {
                _userMessageManager.Notifier.ShowSpinner(AppResources.ReadingFileProgress);
                var saveFile = await _attachmentService.SaveAttachment(Attachment)
                                                       .RunOnThread();

                if (saveFile.IsRight)
                {
                    // The file stream is disposed when this scope ends, after its content is
                    // copied into memory. The returned stream is then the only holder of the data.
                    await using var stream = new FileStream(saveFile.R.ToString(), FileMode.Open);
                    return Either.Right(await stream.CopyToMemory().RunOnThread());
                }

                // This fallback covers a failed save when a copy is already present from an
                // earlier Show or edit.
                var fileInfo = _attachmentService.GetFileInfo(Attachment);
                if (IOHelper.IsFileExists(fileInfo.FullName))
                {
                    await using var stream = File.Open(fileInfo.FullName, FileMode.Open);
                    return Either.Right(await stream.CopyToMemory().RunOnThread());
                }

                return Either.Left<MemoryStream>();
            }
            catch
            {
                // Any exception, whether in saving, opening or copying, becomes Left. Callers then
                // show the same unreadable-attachment alert as for a missing file.
                return Either.Left<MemoryStream>();
            }
            finally
            {
                _userMessageManager.Notifier.Dismiss();
            }
        }
    }
}
