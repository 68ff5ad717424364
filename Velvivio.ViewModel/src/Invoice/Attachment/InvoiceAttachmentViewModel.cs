/*
 * Runs the action sheet for one invoice attachment: it builds the button list from the read-only,
 * validated and permission state, shows it, and carries out the chosen action of opening, editing
 * details, editing PDF content or deleting. Opening uses the local copy when the file already
 * exists and otherwise saves the attachment first. Content editing reads the file into a memory
 * stream and registers a handler on the attachment messaging service before navigating to the PDF
 * editor, which sends the new content back. Deleting and replacing content both regenerate the
 * invoice PDF, and each spinner is dismissed in a finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Velvivio.Model.Document.Attachment;
using Velvivio.Model.Invoice.Attachment;
using Velvivio.Resource;
using Velvivio.Service;
using Velvivio.Service.Invoice;
using Velvivio.Service.Invoice.Attachment;
using Velvivio.Toolkit;
using Velvivio.Toolkit.ActionSheet;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.Helper;
using Velvivio.Toolkit.UserMessage;
using Velvivio.ViewModel.Messaging.ActionInProgress;
using Velvivio.ViewModel.Messaging.Attachment;
using Velvivio.ViewModel.Messaging.Invoice.Attachment;
using Velvivio.ViewModel.Navigation;

namespace Velvivio.ViewModel.Invoice.Attachment
{
    /// <summary>
    /// Each instance wraps one attachment, given at construction, and every action acts on that
    /// attachment.
    /// </summary>
    public class InvoiceAttachmentViewModel : IInvoiceAttachmentViewModel
    {
        private readonly ILauncherService _launcherService;
        private readonly IInvoiceService _invoiceService;
        private readonly IInvoiceAttachmentService _attachmentService;
        private readonly IInvoiceAttachmentMessagingService _invoiceAttachmentMessagingService;
        private readonly IAttachmentMessagingService _attachmentMessagingService;
        private readonly IActionInProgressMessagingService _actionInProgressMessagingService;
        private readonly IUserMessageManager _userMessageManager;
        private readonly INavigationManager _navigationManager;
        /// <summary>
        /// Decides only whether the edit-content button is offered. The EditContent branch
        /// separately checks for Pdf, so a type added here gets the button but still hits the
        /// not-supported alert.
        /// </summary>
        private readonly List<FileTypeEnum> _editingSupportedFileType = new() {FileTypeEnum.Pdf};

        public InvoiceAttachmentViewModel(
            ILauncherService launcherService,
            IInvoiceService invoiceService,
            IInvoiceAttachmentService attachmentService,
            IInvoiceAttachmentMessagingService invoiceAttachmentMessagingService,
            IAttachmentMessagingService attachmentMessagingService,
            IActionInProgressMessagingService actionInProgressMessagingService,
            IUserMessageManager userMessageManager,
            INavigationManager navigationManager,
            IInvoiceAttachmentInfo attachment)
        {
            _launcherService = launcherService;
            _invoiceService = invoiceService;
            _attachmentService = attachmentService;
            _invoiceAttachmentMessagingService = invoiceAttachmentMessagingService;
            _attachmentMessagingService = attachmentMessagingService;
            _actionInProgressMessagingService = actionInProgressMessagingService;
            _userMessageManager = userMessageManager;
            _navigationManager = navigationManager;
            Attachment = attachment;
        }

        #region Attachment

        public IInvoiceAttachmentInfo Attachment { get; }

        public string Name => Attachment.Name;

        public string Icon => Attachment.FileType.AsIcon();

        /// <summary>
        /// The two flags only change which buttons appear, through CreateButtonsAction. Any result
        /// that matches none of the four cases leaves the method without doing anything.
        /// </summary>
        public async Task DisplayAction(bool isValidated, bool canManageAttachments)
        {
            var actions = CreateButtonsAction(isValidated, canManageAttachments, Attachment.FileType);
            // Null is passed as the destructive-button text, so the sheet has only the cancel
            // button and the built list.
            var actionType = (await _userMessageManager.Dialog
                .DisplayActionSheet(
                    AppResources.Attachment,
                    AppResources.ActionNothing,
                    null,
                    actions))
                .Convert();

            switch (actionType)
            {
                case ActionSheetEnum.Open:
                {
                    var fileInfo = _attachmentService.GetFileInfo(Attachment);

                    // When a local copy exists it is launched directly, with no download and no
                    // spinner.
                    if (fileInfo.FullName.IsFileExists())
                    {
                        var openResult = await _launcherService.OpenAsync(Name, fileInfo.FullName);
                        // The toast is shown only on iOS, and only when OpenAsync reports that the
                        // file could not be opened.
                        if (Xamarin.Forms.Device.RuntimePlatform == "iOS" && !openResult)
                            _userMessageManager.Notifier.ShowToast(AppResources.UnableOpenFile);
                    }
                    else
                    {
                        // The finally block dismisses this spinner even when SaveAttachment
                        // throws.
                        _userMessageManager.Notifier.ShowSpinner(AppResources.DownloadingFileProgress);
                        try
                        {
                            var saveAttachmentResult =
                                await _attachmentService.SaveAttachment(Attachment).RunOnThread();
                            // IsRight marks a successful save, and R holds the saved file path
                            // that is handed to the launcher.
                            if (saveAttachmentResult.IsRight)
                            {
                                var openResult = await _launcherService.OpenAsync(Name, saveAttachmentResult.R);
                                if (Xamarin.Forms.Device.RuntimePlatform == "iOS" && !openResult)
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
                }
                case ActionSheetEnum.Update:
                {
                    await _navigationManager.ShowEditInvoiceAttachment(Attachment, false);
                    break;
                }
                case ActionSheetEnum.EditContent:
                {
                    // The PDF editor is the only content editor, so other file types get an
                    // explanatory alert instead.
                    if (Attachment.FileType == FileTypeEnum.Pdf)
                    {
                        var contentReadResult = await ReadContent();
                        if (contentReadResult.IsRight)
                        {
                            // A read that succeeds but yields an empty stream is treated as
                            // unreadable, and the editor is never opened.
                            if (contentReadResult.R.IsEmpty())
                            {
                                await _userMessageManager.Dialog.DisplayAlert(
                                    AppResources.Attachment,
                                    AppResources.UnableReadAttachment,
                                    AppResources.Ok);
                                return;
                            }

                            // The handler has to be bound before navigating, so that content sent
                            // back by the editor page is caught and saved.
                            ListeningUpdateContent();
                            await _navigationManager.ShowEditAttachmentContentPdf(contentReadResult.R, false);
                        }
                        else
                        {
                            await _userMessageManager.Dialog.DisplayAlert(
                                AppResources.Attachment,
                                AppResources.UnableReadAttachment,
                                AppResources.Ok);
                        }
                    }
                    else
                    {
                        await _userMessageManager.Dialog.DisplayAlert(
                            AppResources.Attachment,
                            AppResources.ContentEditingNotSupported,
                            AppResources.Ok);
                    }
                    break;
                }
                case ActionSheetEnum.Delete:
                {
                    // The overload with a cancel button returns whether the user confirmed, so
                    // nothing is deleted on Cancel.
                    if (await _userMessageManager.Dialog.DisplayAlert(
                        AppResources.Attachment,
                        AppResources.ConfirmDeleteAttachment,
                        AppResources.Ok,
                        AppResources.Cancel))
                    {
                        _userMessageManager.Notifier.ShowSpinner(AppResources.DeletingFileProgress);
                        try
                        {
                            var deleteResult = await _attachmentService.Delete(Attachment).RunOnThread();
                            if (deleteResult)
                            {
                                // The invoice PDF is regenerated, and the deletion broadcast, only
                                // when Delete returned true. Regeneration finishes before
                                // listeners are notified.
                                await _invoiceService.GeneratePdf(Attachment.InvoiceId).RunOnThread();
                                _invoiceAttachmentMessagingService.OnAttachmentDeleted(this, Attachment);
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
        }

        /// <summary>
        /// Registers the handler for edited content. On success it replaces the stored file,
        /// regenerates the invoice PDF, goes back one page and confirms with a snackbar. On failure
        /// it rebinds, so the user can save again from the still-open editor, and then reports the
        /// failure.
        /// </summary>
        private void ListeningUpdateContent()
        {
            _attachmentMessagingService.BindUpdateContent(async (_, content) =>
            {
                var result = await _attachmentService.ReplaceAttachment(Attachment, content).RunOnThread();
                if (result)
                {
                    await _invoiceService.GeneratePdf(Attachment.InvoiceId).RunOnThread();
                    await _navigationManager.ShowPrevious(1);
                    _userMessageManager.Notifier.ShowSnackbar(AppResources.ChangesSaved);
                }
                else
                {
                    // need to start listening again because unbound after receiving the message
                    ListeningUpdateContent();

                    // Sends false on the action-in-progress channel before the alert is shown.
                    _actionInProgressMessagingService.OnAction(this, false);
                    await _userMessageManager.Dialog.DisplayAlert(
                        AppResources.Attachment,
                        AppResources.UnableReplaceAttachment,
                        AppResources.Ok);
                }
            });
        }

        /// <summary>
        /// Read-only configuration, a validated invoice or missing permission reduces the sheet to
        /// a single show button. Otherwise the order is show, update, optional edit-content, then
        /// delete. For example, a PDF gets four buttons and a non-PDF gets three.
        /// </summary>
        private string[] CreateButtonsAction(bool isValidated, bool canManageAttachments, FileTypeEnum fileType)
        {
            if (Configuration.IsReadonly || isValidated || !canManageAttachments)
            {
                return new[]
                {
                    AppResources.ActionShowAttachment
                };
            }

            return new List<string>()
                   .Append(
                       AppResources.ActionShowAttachment,
                       AppResources.ActionUpdateAttachment)
                   .AppendIf(_editingSupportedFileType.Contains(fileType), AppResources.ActionEditAttachmentContent)
                   .Append(AppResources.ActionDeleteAttachment)
                   .ToArray();
        }

        /// <summary>
        /// Saves a fresh copy of the attachment first and, if that fails, falls back to an existing
        /// local file. It returns Left when neither is available or when anything throws, and Right
        /// with a memory stream that the caller hands to the editor.
        /// </summary>
        private async Task<IRight<MemoryStream>> ReadContent()
        {
            try
            {
                Stream stream;
                _userMessageManager.Notifier.ShowSpinner(AppResources.ReadingFileProgress);
                var saveAttachmentResult = await _attachmentService.SaveAttachment(Attachment).RunOnThread();
                if (saveAttachmentResult.IsRight)
                {
                    // FileMode.Open requires the saved file to exist. A missing file throws and
                    // ends up in the catch block as Left.
                    stream = File.Open(saveAttachmentResult.R, FileMode.Open);
                }
                else
                {
                    var fileInfo = _attachmentService.GetFileInfo(Attachment);
                    if (!fileInfo.FullName.IsFileExists())
                    {
                        return Either.Left<MemoryStream>();
                    }

                    stream = File.Open(fileInfo.FullName, FileMode.Open);
                }

                // The file stream is disposed once its bytes have been copied, so only the
                // returned memory stream stays alive.
                await using (var concreteStream = stream)
                {
                    var memoryStream = await concreteStream.CopyToMemory().RunOnThread();
                    return Either.Right(memoryStream);
                }
            }
            catch
            {
                return Either.Left<MemoryStream>();
            }
            finally
            {
                // The reading spinner is dismissed on every exit path, including the early Left
                // return and the catch block.
                _userMessageManager.Notifier.Dismiss();
            }
        }

        #endregion
    }
}
