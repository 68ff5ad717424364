/*
 * Picks documents through the file picker service or pictures through the camera service,
 * validates them, and passes each accepted item to the derived class's add methods. Both pick
 * flows keep IsActionRunning true while they run and clear it in a finally block. A single picked
 * item is checked for readability, extension and size. Several picked items also need distinct
 * normalized names, no clash with existing Attachments names, and valid names, and nothing is
 * added until the whole batch passes. SupportedFiles gives the per-platform type filter passed to
 * the file picker.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Diacritics.Extensions;
using Velvivio.Resource;
using Velvivio.Service.Media;
using Velvivio.Toolkit;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.Helper;
using Velvivio.Toolkit.UserMessage;
using Velvivio.Toolkit.ViewModel;
using Plugin.Media.Abstractions;
using Xamarin.Essentials;


namespace Velvivio.ViewModel.Attachment
{
    /// <summary>
    /// Derived classes supply the Attachments collection used for name clashes and the
    /// IsActionRunning flag, and implement the four add methods below.
    /// </summary>
    public abstract class AttachmentsViewModelBase<T> : ViewModelBase where T : IAttachmentViewModel
    { 
        protected readonly ICameraService CameraService;
        private readonly IFilePickerService _filePickerService;
        protected readonly IUserMessageManager UserMessageManager;


        protected AttachmentsViewModelBase(ICameraService cameraService, 
                                           IFilePickerService filePickerService,
                                           IUserMessageManager userMessageManager)
        {
            CameraService = cameraService;
            UserMessageManager = userMessageManager;
            _filePickerService = filePickerService;
        }


        public abstract bool IsActionRunning { get; protected set; }
        public abstract ObservableCollection<T> Attachments { get; }


        /// <summary>
        /// Any validation failure ends the method before anything is added; a left picking result
        /// ends it without a message here.
        /// </summary>
        protected async Task PickFiles()
        {
            // Pick file(s)
            IsActionRunning = true;
            // The finally block clears IsActionRunning on every way out, including the early
            // returns and exceptions.
            try
            {
                // Pick files to attach
                var pickingResult = await _filePickerService.PickFiles(SupportedFiles);

                // Check cancel
                if (pickingResult.IsLeft)
                {
                    // Don't display any user message because error has been already displayed by file picker service
                    return;
                }

                // Check if only one file has been pick
                if (pickingResult.R.Count == 1)
                {
                    // With a count of one, this returns the only entry, so the null check below
                    // only catches a null entry in the picked list.
                    var file = pickingResult.R.FirstOrDefault();

                    // Check file
                    if (file == null)
                    {
                        UserMessageManager.Notifier.ShowSnackbar(AppResources.UnablePickFile);
                        return;
                    }

                    // Check file size
                    long fileSize = IOHelper.GetFileSize(file.FullPath);
                    // A size of -1 counts as an unreadable file, and a name without an extension
                    // is refused the same way. Size is compared in whole megabytes by integer
                    // division: 25,999,999 bytes gives 25 and passes, while 26,000,000 gives 26
                    // and gets the size dialog.
                    if (fileSize == -1 || String.IsNullOrEmpty(IOHelper.GetExtension(file.FileName)))
                    {
                        UserMessageManager.Notifier.ShowSnackbar(AppResources.UnablePickFile);
                        return;
                    }
                    else if (fileSize / 1000000 > 25) // 25 MB
                    {
                        await UserMessageManager.Dialog.DisplayAlert(AppResources.Attachment, AppResources.FileExceedsMaximumAllowedSize, AppResources.Ok);
                        return;
                    }

                    // The single-file path does no name checks here; AddSingleFile receives the
                    // file as picked.
                    await AddSingleFile(file);
                }
                else // multiples files has been pick
                {
                    // Check files size
                    IEnumerable<long> pickedFilesSize = pickingResult.R.Select((f) => IOHelper.GetFileSize(f.FullPath));

                    // Check files names
                    List<string> pickedFilesName = pickingResult.R.Select((f) => IOHelper.GetFileNameWithoutExtension(f.FileName).RemoveDiacritics().ToLower().Trim()).ToList();

                    // Check cancel on at least one file
                    if (pickingResult.R.Select((f) => IOHelper.GetExtension(f.FileName)).Any(string.IsNullOrEmpty))
                    {
                        // Any picked file without an extension rejects the whole batch.
                        UserMessageManager.Notifier.ShowSnackbar(AppResources.UnablePickFiles);
                        return;
                    }

                    // Check files size
                    if (pickedFilesSize.Any((size) => (size == -1 || size / 1000000 > 25))) // 25 MB
                    {
                        // pickedFilesSize is a lazy query, so file sizes are read only when this
                        // Any runs; a size of -1 also leads to this size dialog.
                        await UserMessageManager.Dialog.DisplayAlert(AppResources.Attachments, AppResources.AtLeastOneFileExceedsMaximumAllowedSize, AppResources.Ok);
                        return;
                    }

                    // Check distinct files names
                    if (!pickedFilesName.AllDifferent(FunctionHelper.Id<string>))
                    {
                        // Names are compared without extension, with diacritics removed,
                        // lowercased and trimmed, so "Été.pdf" and " ete.docx" both become "ete"
                        // and the batch is refused.
                        await UserMessageManager.Dialog.DisplayAlert(AppResources.Attachments, AppResources.AtLeastOneFileSameName, AppResources.Ok);
                        return;
                    }

                    // Check name sanity
                    if (!pickedFilesName.Append(Attachments.Select(a => a.Name.RemoveDiacritics().ToLower().Trim()).ToArray()).AllDifferent(FunctionHelper.Id<string>))
                    {
                        // The picked names plus the existing attachment names must all differ.
                        // Existing names get the same diacritic, case and trim treatment, but no
                        // extension is removed from them.
                        await UserMessageManager.Dialog.DisplayAlert(AppResources.Attachments, AppResources.AtLeastOneFileAlreadyNameUsed, AppResources.Ok);
                        return;
                    }

                    // Check if REGEX raise error 
                    if (pickedFilesName.Any(f => !f.IsValidName()))
                    {
                        // Each normalized name must pass IsValidName. The checks run in order, so
                        // only the dialog of the first failing rule is shown.
                        await UserMessageManager.Dialog.DisplayAlert(AppResources.Attachments, AppResources.AtLeastOneFileContainsForbiddenChars, AppResources.Ok);
                        return;
                    }

                    // Record new files
                    var allOk = true;
                    // This point is reached only when every check has passed.
                    foreach (var file in pickingResult.R)
                    {
                        // &= still awaits AddFile for every file after a failure, so the remaining
                        // files are still added; any false result shows the single snackbar below.
                        allOk &= await AddFile(file);
                    }

                    // Ok
                    if (!allOk)
                    {
                        UserMessageManager.Notifier.ShowSnackbar(AppResources.UnableAddAttachments);
                    }
                }
            }
            finally
            {
                IsActionRunning = false;
            }
        }
        
        /// <summary>
        /// Follows the same steps as PickFiles for camera service media files. Size, extension and
        /// names all come from the media file Path, and the messages are specific to photos.
        /// </summary>
        protected async Task PickPictures()
        {
            // Pick file(s)
            IsActionRunning = true;
            try
            {
                var pickingResult = await CameraService.PickPictures();

                // Check cancel
                if (pickingResult.IsLeft)
                {
                    // Don't display any user message because error has been already displayed by camera service
                    return;
                }

                // Check if only one file has been pick
                if (pickingResult.R.Count == 1)
                {
                    // Count is one here, so this is null only if the list holds a null entry.
                    var picture = pickingResult.R.FirstOrDefault();

                    // Check picture
                    if (picture == null)
                    {
                        UserMessageManager.Notifier.ShowSnackbar(AppResources.UnablePickPicture);
                        return;
                    }

                    // Check picture size
                    long pictureSize = IOHelper.GetFileSize(picture.Path);
                    // Same rules as for files: -1 means unreadable, no extension is refused, and
                    // more than 25 whole megabytes by integer division is too large.
                    if (pictureSize == -1 || String.IsNullOrEmpty(IOHelper.GetExtension(picture.Path)))
                    {
                        UserMessageManager.Notifier.ShowSnackbar(AppResources.UnablePickPicture);
                        return;
                    }
                    else if (pictureSize / 1000000 > 25)  // 25 MB
                    {
                        await UserMessageManager.Dialog.DisplayAlert(AppResources.Attachment, AppResources.PhotoExceedsMaximumAllowedSize, AppResources.Ok);
                        return;
                    }

                    await AddSinglePhoto(picture);
                }
                else // multiples pictures has been pick
                {
                    // Pictures sizes
                    IEnumerable<long> picturesSize = pickingResult.R.Select((m) => IOHelper.GetFileSize(m.Path));

                    // Check files names
                    List<string> picturesName = pickingResult.R.Select((m) => IOHelper.GetFileNameWithoutExtension(m.Path).RemoveDiacritics().ToLower().Trim()).ToList();

                    // Check cancel on at least one picture
                    if (pickingResult.R.Select((m) => IOHelper.GetExtension(m.Path)).Any(string.IsNullOrEmpty))
                    {
                        // One picture without an extension rejects every picture in the batch.
                        UserMessageManager.Notifier.ShowSnackbar(AppResources.UnablePickPictures);
                        return;
                    }

                    // Pictures sizes
                    if (picturesSize.Any(size => (size == -1 || size / 1000000 > 25))) // 25 MB
                    {
                        // Sizes are read lazily at this Any, and an unreadable size of -1 also
                        // produces this dialog.
                        await UserMessageManager.Dialog.DisplayAlert(AppResources.Attachments, AppResources.AtLeastOnePhotoExceedsMaximumAllowedSize, AppResources.Ok);
                        return;
                    }

                    // Distinct pictures names
                    if (!picturesName.AllDifferent(FunctionHelper.Id<string>))
                    {
                        // Names are the Path file names without extension, normalized for
                        // diacritics, case and spaces.
                        await UserMessageManager.Dialog.DisplayAlert(AppResources.Attachments, AppResources.AtLeastOnePhotoSameName, AppResources.Ok);
                        return;
                    }

                    // Check name sanity
                    if (!picturesName.Append(Attachments.Select(a => a.Name.RemoveDiacritics().ToLower().Trim()).ToArray()).AllDifferent(FunctionHelper.Id<string>))
                    {
                        // Picked picture names may not match any normalized name already in
                        // Attachments.
                        await UserMessageManager.Dialog.DisplayAlert(AppResources.Attachments, AppResources.AtLeastOnePhotoAlreadyNameUsed, AppResources.Ok);
                        return;
                    }

                    // Check if REGEX raise error 
                    if (picturesName.Any(f => !f.IsValidName()))
                    {
                        await UserMessageManager.Dialog.DisplayAlert(AppResources.Attachments, AppResources.AtLeastOnePhotoContainsForbiddenChars, AppResources.Ok);
                        return;
                    }

                    // Record new files
                    var allOk = true;
                    // Pictures are added only after the whole batch has passed validation.
                    foreach (var picture in pickingResult.R)
                    {
                        // Every picture is attempted even after a failure, because &= does not
                        // short-circuit.
                        allOk &= await AddPhoto(picture);
                    }

                    // Ok
                    if (!allOk)
                    {
                        UserMessageManager.Notifier.ShowSnackbar(AppResources.UnableAddAttachments);
                    }
                }
            }
            finally
            {
                IsActionRunning = false;
            }
        }


        #region SupportedFiles
        /// <summary>
        /// Builds a new dictionary on each read, keyed by platform. iOS entries are uniform type
        /// identifiers and Android entries are MIME types, covering PDF, JPEG and PNG, spreadsheet
        /// and word-processing formats, RTF and plain text. It is virtual, so a derived class can
        /// change the filter.
        /// </summary>
        protected virtual Dictionary<DevicePlatform, IEnumerable<string>> SupportedFiles
        {
            get
            {
                var result = new Dictionary<DevicePlatform, IEnumerable<string>>();

                // See https://www.fileformat.info/info/mimetype.htm
                // See https://developer.apple.com/library/archive/documentation/Miscellaneous/Reference/UTIRef/Articles/System-DeclaredUniformTypeIdentifiers.html#//apple_ref/doc/uid/TP40009259-SW1
                result.Add(DevicePlatform.iOS, new[] { "com.adobe.pdf",                                               // PDF
                                                       "public.jpeg", "public.png",                                   // PNG, JPG
                                                       "com.microsoft.excel.xls", "org.openxmlformats.spreadsheetml.sheet", // Excel XLS / Excel XLSX
                                                       "com.microsoft.word.doc", "org.openxmlformats.wordprocessingml.document", // Word DOC / Word DOCX
                                                       "org.oasis-open.opendocument.text", "org.oasis-open.opendocument.spreadsheet", // Open Doc DOT / Open Doc XLT
                                                       "public.rtf", "public.plain-text"                              // RTF, TXT
                                                     });
                // The Android list names both image/jpg and image/jpeg.
                result.Add(DevicePlatform.Android, new[] { "application/pdf",                                                // PDF
                                                           "image/png", "image/jpg", "image/jpeg",                           // PNG, JPG, JPEG
                                                           "application/vnd.ms-excel", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", // Excel XLS / Excel XLSX
                                                           "application/msword", "application/vnd.openxmlformats-officedocument.wordprocessingml.document", // Word DOC / Word DOCX
                                                           "application/vnd.oasis.opendocument.spreadsheet", "application/vnd.oasis.opendocument.text", // Open Doc DOT / Open Doc XLT
                                                           "text/rtf", "text/plain"                                          // RTF, TXT
                                                        });

                return result;
            }
        }
        #endregion


        #region PickFile / PickPicture

        /// <summary>
        /// Called by PickFiles with the one file that passed the single-file checks. The bool
        /// variant is called once per file in a multi-file pick, and a false result triggers the
        /// failure snackbar.
        /// </summary>
        protected abstract Task AddSingleFile(FileResult file);
        protected abstract Task<bool> AddFile(FileResult file);
        
        /// <summary>
        /// Photo counterparts, called by PickPictures in the same single and batch cases.
        /// </summary>
        protected abstract Task AddSinglePhoto(MediaFile file);
        protected abstract Task<bool> AddPhoto(MediaFile file);
        #endregion
    }
}
