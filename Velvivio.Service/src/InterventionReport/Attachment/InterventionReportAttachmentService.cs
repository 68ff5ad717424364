/*
 * Manages intervention report attachments across three stores: the local attachment cache for
 * metadata, files under the app's documents folder, and the server through the attachment request.
 * Reads come only from the cache and are mapped by BuildAttachmentInfo. Writes go to the server
 * first and then change the cache or the local file. GetFileInfo gives the one path used for each
 * attachment's file, so a file is found again only while its report id, attachment id and
 * extension stay the same.
 */
using Velvivio.DataSource.Cache.InterventionReport.Attachment;
using Velvivio.DataSource.InterventionReport.Attachment;
using Velvivio.Model.InterventionReport.Attachment;
using Velvivio.Model.InterventionReport.Raw;
using Velvivio.Service.Settings;
using Velvivio.Toolkit;
using Velvivio.Toolkit.Environment;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.Helper;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Velvivio.Service.InterventionReport.Attachment
{
    public class InterventionReportAttachmentService : IInterventionReportAttachmentService
    {
        private readonly IInterventionReportAttachmentCache _attachmentCache;
        private readonly IInterventionReportAttachmentRequest _attachmentRequest;
        private readonly ISettingsService _settingsService;
        private readonly IEnvironment _environment;

        public InterventionReportAttachmentService(IInterventionReportAttachmentCache attachmentCache,
                                                   ISettingsService settingsService,
                                                   IInterventionReportAttachmentRequest attachmentRequest,
                                                   IEnvironment environment)
        {
            _attachmentCache = attachmentCache;
            _attachmentRequest = attachmentRequest;
            _settingsService = settingsService;
            _environment = environment;
        }

        public async Task<IList<IInterventionReportAttachmentInfo>?> Get(Guid interventionReportId)
        {
            string sInterventionReportId = interventionReportId.ToString();
            // The report id is compared as a string because the raw rows hold ids as text, which
            // BuildAttachmentInfo parses back into GUIDs.
            return await _attachmentCache.Select(e => e.InterventionReportId == sInterventionReportId,
                                                 BuildAttachmentInfo).ConfigureAwait(false);
        }

        public async Task<IInterventionReportAttachmentInfo?> GetAttachment(Guid attachmentId)
        {
            return await _attachmentCache.Find(attachmentId,
                                               BuildAttachmentInfo).ConfigureAwait(false);
        }

        public async Task<IRight<string>> SaveAttachment(IInterventionReportAttachmentInfo attachment)
        {
            Uri serverUri = await _settingsService.GetServerUri().ConfigureAwait(false);
            IRight<byte[]> result = await _attachmentRequest.DownloadAttachmentFile(serverUri,
                                                                                    attachment).ConfigureAwait(false);

            // On a failed download nothing is written and a Left with no value is returned.
            if (result.IsLeft) {
                return Either.Left<string>();
            }

            FileInfo fileInfo = GetFileInfo(attachment);

            // The report's attachments folder is created on the first save so that the directory
            // exists before the file is written.
            if (!IOHelper.IsDirectoryExists(fileInfo.DirectoryName)) {
                IOHelper.CreateDirectory(fileInfo.DirectoryName);
            }

            // The stream wraps the downloaded bytes from position 0 and is disposed when the
            // method returns.
            await using MemoryStream stream = new MemoryStream(result.R);

            IOHelper.WriteFile(fileInfo.FullName, stream);

            return Either.Right(fileInfo.FullName);
        }

        public async Task<bool> ReplaceAttachment(IInterventionReportAttachmentInfo attachment, Stream content)
        {
            FileInfo fileInfo = GetFileInfo(attachment);
            // Replacement needs an existing local copy; without one nothing is sent and false is
            // returned.
            if (!IOHelper.IsFileExists(fileInfo.FullName)) {
                return false;
            }

            // The local file is overwritten before the upload and its bytes are read back from
            // disk, so the local file already holds the new content whether or not the server
            // update succeeds. The cache is not touched.
            IOHelper.WriteFile(fileInfo.FullName, content);

            Uri serverUri = await _settingsService.GetServerUri().ConfigureAwait(false);
            byte[] bytes = IOHelper.GetFileBytes(fileInfo.FullName);
            bool result = await _attachmentRequest.Update(serverUri, attachment, bytes).ConfigureAwait(false);

            return result;
        }

        public async Task<bool> New(IInterventionReportAttachmentInfo attachment)
        {
            FileInfo fileInfo = GetFileInfo(attachment);
            // A new attachment must already be written at its GetFileInfo path, because the upload
            // bytes are read from there.
            if (!IOHelper.IsFileExists(fileInfo.FullName)) {
                return false;
            }

            Uri serverUri = await _settingsService.GetServerUri().ConfigureAwait(false);
            byte[] bytes = IOHelper.GetFileBytes(fileInfo.FullName);
            bool result = await _attachmentRequest.New(serverUri, attachment, bytes).ConfigureAwait(false);

            if (!result) {
                return false;
            }

            // Cache metadata is stored only after the server accepted the upload.
            await _attachmentCache.Insert(attachment.ToRaw()).ConfigureAwait(false);

            return true;
        }

        public async Task<bool> Update(IInterventionReportAttachmentInfo attachment)
        {
            Uri serverUri = await _settingsService.GetServerUri().ConfigureAwait(false);
            // No file content is sent (null bytes) and the local file is left as is; the cache row
            // is refreshed only on success.
            bool result = await _attachmentRequest.Update(serverUri, attachment, null).ConfigureAwait(false);

            if (!result) {
                return false;
            }

            await _attachmentCache.Insert(attachment.ToRaw()).ConfigureAwait(false);

            return true;
        }

        public async Task<bool> Delete(IInterventionReportAttachmentInfo attachment)
        {
            Uri serverUri = await _settingsService.GetServerUri().ConfigureAwait(false);
            bool result = await _attachmentRequest.Delete(serverUri, attachment).ConfigureAwait(false);

            if (!result) {
                return false;
            }

            // After the server deletion succeeds, the cache row is removed first and then the
            // local file at the GetFileInfo path.
            await _attachmentCache.Remove(attachment.AttachmentId).ConfigureAwait(false);
            IOHelper.DeleteFile(GetFileInfo(attachment).FullName);

            return true;
        }

        /// <summary>
        /// The path is built from the report id, the attachment id and the extension. For example,
        /// attachment id A with extension ".pdf" gives
        /// .../Velvivio/interventionReports/{reportId}/attachments/A.pdf. The extension is expected
        /// to include its leading dot.
        /// </summary>
        public FileInfo GetFileInfo(IInterventionReportAttachmentInfo attachment)
        {
            return new FileInfo(Path.Combine($"{this._environment.DocumentsFolder}/Velvivio/interventionReports/{attachment.InterventionReportId}/attachments",
                                             $"{attachment.AttachmentId}{attachment.FileExtension}"));
        }

        private IInterventionReportAttachmentInfo BuildAttachmentInfo(InterventionReportAttachmentRaw attachment)
        {
            // Guid.Parse throws FormatException for a malformed Id or InterventionReportId in a
            // cached row.
            Guid attachmentId = Guid.Parse(attachment.Id);
            Guid interventionReportId = Guid.Parse(attachment.InterventionReportId);
            // The raw display type goes through AttachmentDisplayTypeHelper.ToEnum, and the name
            // and extension are passed through TryTrim.
            Model.Document.Attachment.AttachmentDisplayTypeEnum attachmentDisplayType = Model.Document.Attachment.AttachmentDisplayTypeHelper.ToEnum(attachment.DisplayType);

            return new InterventionReportAttachmentInfo(attachmentId,
                                                        interventionReportId,
                                                        attachment.Name.TryTrim(),
                                                        attachment.FileExtension.TryTrim(),
                                                        attachmentDisplayType,
                                                        attachment.IsAddedInAppendix);
        }
    }
}
