/*
 * Presents one equipment attachment: its thumbnail path, whether that thumbnail exists locally,
 * its name and file-type icon, plus an action sheet to open or delete it. Opening uses the local
 * file when present and otherwise downloads it through the attachment service under a spinner,
 * then refreshes the bound Path and IsAttachmentExists. Deleting asks for confirmation and calls
 * the service. On success it reports through the messaging service rather than changing any state
 * itself. Failures reported by the service appear as snackbars.
 */
using Velvivio.Model.Customer.Equipment;
using Velvivio.Model.Document.Attachment;
using Velvivio.Resource;
using Velvivio.Service;
using Velvivio.Service.Customer.Equipment;
using Velvivio.Toolkit.ActionSheet;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.Helper;
using Velvivio.Toolkit.UserMessage;
using Velvivio.Toolkit.ViewModel;
using Velvivio.ViewModel.Attachment;
using Velvivio.ViewModel.Messaging.Customer.Equipment;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Velvivio.ViewModel.Customer.Equipment
{
    public class CustomerEquipmentAttachmentViewModel : ViewModelBase, ICustomerEquipmentAttachmentViewModel, IAttachmentViewModel
    {
        private readonly ILauncherService _launcherService;
        private readonly ICustomerEquipmentAttachmentService _equipmentAttachmentService;
        private readonly ICustomerEquipmentAttachmentMessagingService _equipmentAttachmentMessagingService;
        private readonly IUserMessageManager _userMessageManager;

        public CustomerEquipmentAttachmentViewModel(
            ILauncherService launcherService,
            ICustomerEquipmentAttachmentService equipmentAttachmentService,
            ICustomerEquipmentAttachmentMessagingService equipmentAttachmentMessagingService,
            IUserMessageManager userMessageManager,
            ICustomerEquipmentAttachmentInfo attachment
        )
        {
            _launcherService = launcherService;
            _equipmentAttachmentService = equipmentAttachmentService;
            _equipmentAttachmentMessagingService = equipmentAttachmentMessagingService;
            _userMessageManager = userMessageManager;
            Attachment = attachment;
        }

        #region -- Public Properties --

        public ICustomerEquipmentAttachmentInfo Attachment { get; }

        /// <summary>
        /// The service is asked on every read, so the path is never cached. IsAttachmentExists
        /// likewise checks the disk each time it is read.
        /// </summary>
        public string Path => _equipmentAttachmentService.GetThumbnailFileInfo(Attachment).FullName;

        public bool IsAttachmentExists => IOHelper.IsFileExists(Path);

        public string Name => Attachment.Name;

        public string FileTypeIcon => FileTypeHelper.AsIcon(Attachment.FileType);

        #endregion -- Public Properties --

        #region -- Public Methods --

        public async Task DisplayAction()
        {
            // The sheet uses ActionNothing as its cancel button and has no destructive button. Any
            // answer that Convert does not map to one of the two cases below, including cancel,
            // leaves the switch without effect.
            string[] buttons = CreateButtonsAction();
            var action = await _userMessageManager.Dialog.DisplayActionSheet(
                AppResources.Attachment,
                AppResources.ActionNothing,
                default,
                buttons
            );
            ActionSheetEnum selectedAction = ActionSheetHelper.Convert(action);
            switch (selectedAction)
            {
                case ActionSheetEnum.ActionShowAttachment:
                    FileInfo fileInfo = _equipmentAttachmentService.GetFileInfo(Attachment);
                    // This checks the full file from GetFileInfo, not the thumbnail behind Path,
                    // so a present thumbnail does not skip the download.
                    if (IOHelper.IsFileExists(fileInfo.FullName))
                        await _launcherService.OpenAsync(Name, fileInfo.FullName);
                    else
                    {
                        _userMessageManager.Notifier.ShowSpinner(AppResources.DownloadingFileProgress);
                        try
                        {
                            // When IsRight holds, the result carries a path in R. That path, not
                            // fileInfo, is what gets opened.
                            var result = await _equipmentAttachmentService.SaveAttachment(Attachment).RunOnThread();
                            if (result.IsRight)
                            {
                                // Raised before opening so that bindings re-read the thumbnail
                                // path and its existence after the download.
                                RaisePropertyChanged(nameof(Path));
                                RaisePropertyChanged(nameof(IsAttachmentExists));
                                await _launcherService.OpenAsync(Name, result.R);
                            }
                            else
                                _userMessageManager.Notifier.ShowSnackbar(AppResources.UnableShowAttachment);
                        }
                        finally
                        {
                            // This sits in finally so the spinner is dismissed even if saving or
                            // launching throws. The launcher call runs while the spinner is still
                            // shown.
                            _userMessageManager.Notifier.Dismiss();
                        }
                    }

                    break;

                case ActionSheetEnum.Delete:
                    var isOk = await _userMessageManager.Dialog.DisplayAlert(
                        AppResources.Attachment,
                        AppResources.ConfirmDeleteAttachment,
                        AppResources.Ok,
                        AppResources.Cancel
                    );
                    // Declining returns before any spinner appears, so there is nothing to
                    // dismiss.
                    if (!isOk)
                        return;

                    _userMessageManager.Notifier.ShowSpinner(AppResources.DeletingFileProgress);
                    try
                    {
                        bool result = await _equipmentAttachmentService.Delete(Attachment).RunOnThread();
                        // A false result shows a snackbar and leaves the attachment in place. The
                        // messaging service is told only on success.
                        if (result)
                            _equipmentAttachmentMessagingService.OnAttachmentDeleted(this, Attachment);
                        else
                            _userMessageManager.Notifier.ShowSnackbar(AppResources.UnableDeleteAttachment);
                    }
                    finally
                    {
                        _userMessageManager.Notifier.Dismiss();
                    }

                    break;
            }
        }

        #endregion -- Public Methods --

        #region -- Private Helpers --

        /// <summary>
        /// Show is always offered. Delete is appended only when Configuration.IsReadonly is false,
        /// so a read-only configuration yields a sheet with a single entry.
        /// </summary>
        private static string[] CreateButtonsAction()
            => new List<string> { AppResources.ActionShowAttachment }
                .AppendIf(!Configuration.IsReadonly, AppResources.ActionDeleteAttachment)
                .ToArray();

        #endregion -- Private Helpers --
    }
}
