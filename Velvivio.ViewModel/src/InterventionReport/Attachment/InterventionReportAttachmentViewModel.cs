/*
 * Represents one intervention report attachment in a list and carries out the action the user
 * picks for it from an action sheet. DisplayAction builds the allowed buttons from the report's
 * validated flag, the manage permission, the read-only configuration and the file type. It then
 * shows the file (downloading it first when no local copy exists), opens the attachment editor,
 * opens a PDF content editor, or deletes after confirmation. Content editing and deletion both
 * regenerate the report's PDF after changing the attachment. Each spinner shown here is dismissed
 * in a finally block.
 */
using Velvivio.Model.Document.Attachment;
using Velvivio.Model.InterventionReport.Attachment;
using Velvivio.Resource;
using Velvivio.Service;
using Velvivio.Service.InterventionReport;
using Velvivio.Service.InterventionReport.Attachment;
using Velvivio.Toolkit;
using Velvivio.Toolkit.ActionSheet;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.Helper;
using Velvivio.Toolkit.UserMessage;
using Velvivio.ViewModel.Messaging.ActionInProgress;
using Velvivio.ViewModel.Messaging.Attachment;
using Velvivio.ViewModel.Messaging.InterventionReport.Attachment;
using Velvivio.ViewModel.Navigation;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using static Velvivio.Resource.AppResources;
using static Xamarin.Forms.Device;

namespace Velvivio.ViewModel.InterventionReport.Attachment
{
    public class InterventionReportAttachmentViewModel : IInterventionReportAttachmentViewModel
    {
        private readonly ILauncherService _launcherService;
        private readonly IInterventionReportService _interventionReportService;
        private readonly IInterventionReportAttachmentService _attachmentService;
        private readonly IInterventionReportAttachmentMessagingService _interventionReportAttachmentMessagingService;
        private readonly IAttachmentMessagingService _attachmentMessagingService;
        private readonly IActionInProgressMessagingService _actionInProgressMessagingService;
        private readonly IUserMessageManager _userMessageManager;
        private readonly INavigationManager _navigationManager;
        /// <summary>
        /// Lists the file types that get the edit-content button; only Pdf is listed.
        /// </summary>
        private readonly IList<FileTypeEnum> _editingSupportedFileType = new List<FileTypeEnum> { FileTypeEnum.Pdf };

        public InterventionReportAttachmentViewModel(ILauncherService launcherService,
                                                     IInterventionReportService interventionReportService,
                                                     IInterventionReportAttachmentService attachmentService,
                                                     IInterventionReportAttachmentMessagingService interventionReportAttachmentMessagingService,
                                                     IAttachmentMessagingService attachmentMessagingService,
                                                     IActionInProgressMessagingService actionInProgressMessagingService,
                                                     IUserMessageManager userMessageManager,
                                                     INavigationManager navigationManager,
                                                     IInterventionReportAttachmentInfo attachment)
        {
            _launcherService = launcherService;
            _interventionReportService = interventionReportService;
            _attachmentService = attachmentService;
            _interventionReportAttachmentMessagingService = interventionReportAttachmentMessagingService;
            _attachmentMessagingService = attachmentMessagingService;
            _actionInProgressMessagingService = actionInProgressMessagingService;
            _userMessageManager = userMessageManager;
            _navigationManager = navigationManager;
            Attachment = attachment;
        }

        public IInterventionReportAttachmentInfo Attachment { get; }

        public string Name => Attachment.Name;

        public string Icon => Attachment.FileType.AsIcon();

        /// <summary>
        /// Values returned by ActionSheetHelper.Convert that match no case below fall through the
        /// switch, and nothing happens.
        /// </summary>
        public async Task DisplayAction(bool isValidated, bool canManageAttachments)
        {
            var buttonTitles = CreateButtonsAction(isValidated, canManageAttachments, Attachment.FileType);

            var action = ActionSheetHelper.Convert(await _userMessageManager.Dialog.DisplayActionSheet(AppResources.Attachment, ActionNothing, null, buttonTitles));
            switch (action)
            {
                case ActionSheetEnum.Show:
                    {
                        // A local copy is opened directly; otherwise the attachment is first saved
                        // through SaveAttachment and the returned path is opened.
                        var fileInfo = _attachmentService.GetFileInfo(Attachment);
                        if (IOHelper.IsFileExists(fileInfo.FullName))
                        {
                            var isOk = await _launcherService.OpenAsync(Name, fileInfo.FullName);
                            // A failed open produces a toast only on iOS; on other platforms the
                            // result of OpenAsync is ignored.
                            if (RuntimePlatform == iOS && !isOk)
                            {
                                _userMessageManager.Notifier.ShowToast(UnableOpenFile);
                            }
                        }
                        else
                        {
                            _userMessageManager.Notifier.ShowSpinner(DownloadingFileProgress);
                            try
                            {
                                var result = await _attachmentService.SaveAttachment(Attachment).RunOnThread();
                                if (result.IsRight)
                                {
                                    var isOk = await _launcherService.OpenAsync(Name, result.R);
                                    if (RuntimePlatform == iOS && !isOk)
                                    {
                                        _userMessageManager.Notifier.ShowToast(UnableOpenFile);
                                    }
                                }
                                else
                                {
                                    _userMessageManager.Notifier.ShowSnackbar(UnableShowAttachment);
                                }
                            }
                            finally
                            {
                                // The spinner is dismissed even when saving or opening throws, but
                                // the exception still propagates out of DisplayAction.
                                _userMessageManager.Notifier.Dismiss();
                            }
                        }
                        break;
                    }
                case ActionSheetEnum.Update:
                    // The false argument is passed through to the editing screen unchanged.
                    await _navigationManager.ShowEditInterventionReportAttachment(Attachment, false);
                    break;
                case ActionSheetEnum.EditContent:
                    // The file type is checked again here, so a non-PDF attachment gets the
                    // not-supported alert instead of reaching the PDF editor.
                    if (Attachment.FileType == FileTypeEnum.Pdf)
                    {
                        var content = await ReadContent();
                        if (content.IsRight)
                        {
                            // A Right result holding an empty stream is treated like a read
                            // failure and gets the same alert.
                            if (content.R.IsEmpty())
                            {
                                await _userMessageManager.Dialog.DisplayAlert(AppResources.Attachment, UnableReadAttachment, Ok);
                            }
                            else
                            {
                                // The update-content handler is registered before the editor
                                // opens, so content sent back from the editor reaches
                                // ReplaceAttachment.
                                ListeningUpdateContent();
                                await _navigationManager.ShowEditAttachmentContentPdf(content.R);
                            }
                        }
                        else
                        {
                            await _userMessageManager.Dialog.DisplayAlert(AppResources.Attachment, UnableReadAttachment, Ok);
                        }
                    }
                    else
                    {
                        await _userMessageManager.Dialog.DisplayAlert(AppResources.Attachment, ContentEditingNotSupported, Ok);
                    }
                    break;
                case ActionSheetEnum.Delete:
                    // Deletion runs only if the confirmation dialog returns true; cancelling skips
                    // everything.
                    if (await _userMessageManager.Dialog.DisplayAlert(AppResources.Attachment, ConfirmDeleteAttachment, Ok, Cancel))
                    {
                        _userMessageManager.Notifier.ShowSpinner(DeletingFileProgress);
                        try
                        {
                            if (await _attachmentService.Delete(Attachment).RunOnThread())
                            {
                                // After a successful delete, the report's PDF is regenerated
                                // before OnAttachmentDeleted is broadcast. A failed delete only
                                // shows a snackbar and broadcasts nothing.
                                await _interventionReportService.GeneratePdf(Attachment.InterventionReportId).RunOnThread();
                                _interventionReportAttachmentMessagingService.OnAttachmentDeleted(this, Attachment);
                            }
                            else
                            {
                                _userMessageManager.Notifier.ShowSnackbar(UnableDeleteAttachment);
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

        private void ListeningUpdateContent()
        {
            // The handler receives the edited content as its second argument and replaces the
            // stored attachment with it. On success it regenerates the report PDF, navigates back
            // and confirms with a snackbar. On failure it registers itself again, clears the
            // action-in-progress state and alerts the user, who stays in the editor.
            _attachmentMessagingService.BindUpdateContent(async (_, __) =>
            {
                if (await _attachmentService.ReplaceAttachment(Attachment, __).RunOnThread())
                {
                    await _interventionReportService.GeneratePdf(Attachment.InterventionReportId).RunOnThread();
                    await _navigationManager.ShowPrevious();
                    _userMessageManager.Notifier.ShowSnackbar(ChangesSaved);
                }
                else
                {
                    ListeningUpdateContent();
                    _actionInProgressMessagingService.OnAction(this, false);
                    await _userMessageManager.Dialog.DisplayAlert(AppResources.Attachment, UnableReplaceAttachment, Ok);
                }
            });
        }

        /// <summary>
        /// A read-only configuration, a validated report or no manage permission all limit the
        /// sheet to the show action. Otherwise a PDF gets four buttons (show, update, edit content,
        /// delete) and any other type gets three, without edit content.
        /// </summary>
        private string[] CreateButtonsAction(bool isValidated, bool canManageAttachments, FileTypeEnum fileType)
        {
            if (Configuration.IsReadonly || isValidated || !canManageAttachments)
            {
                return new[]
                {
                    ActionShowAttachment
                };
            }
            else
            {
                return new List<string>()
                  .Append(ActionShowAttachment, ActionUpdateAttachment)
                  .AppendIf(_editingSupportedFileType.Contains(fileType), ActionEditAttachmentContent)
                  .Append(ActionDeleteAttachment)
                  .ToArray();
            }
        }

        /// <summary>
        /// Prefers the copy written by SaveAttachment. If that call returns Left, it falls back to
        /// an existing local file from GetFileInfo, and returns Left when neither is available. The
        /// whole file is copied into a MemoryStream, and the file stream is disposed by await using
        /// once the copy is done.
        /// </summary>
        private async Task<IRight<MemoryStream>> ReadContent()
        {
            try
            {
                _userMessageManager.Notifier.ShowSpinner(ReadingFileProgress);

                var result = await _attachmentService.SaveAttachment(Attachment).RunOnThread();
                if (result.IsRight)
                {
                    await using var stream = new FileStream(result.R, FileMode.Open);
                    return Either.Right<MemoryStream>(await stream.CopyToMemory().RunOnThread());
                }
                else
                {
                    var fileInfo = _attachmentService.GetFileInfo(Attachment);
                    if (IOHelper.IsFileExists(fileInfo.FullName))
                    {
                        await using var stream = File.Open(fileInfo.FullName, FileMode.Open);
                        return Either.Right<MemoryStream>(await stream.CopyToMemory().RunOnThread());
                    }
                    else
                    {
                        return Either.Left<MemoryStream>();
                    }
                }
            }
            catch
            {
                return Either.Left<MemoryStream>();
            }
            finally
            {
                // Dismisses the reading spinner on every path, including the Left and exception
                // returns.
                _userMessageManager.Notifier.Dismiss();
            }
        }
    }
}
