/*
 * Manages intervention attachments across three places: a local cache, the server request layer,
 * and files on disk. Reads go through the cache, which is handed BuildAttachmentInfo to turn raw
 * rows into info objects. Server writes fetch the server URI from settings on every call and touch
 * the cache or disk only after the server reports success. ReplaceAttachment is the exception: it
 * writes the local file before contacting the server. Every disk path comes from GetFileInfo, so
 * all methods agree on one layout keyed by intervention id and attachment id.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Velvivio.DataSource.Cache.Intervention.Attachment;
using Velvivio.DataSource.Intervention.Attachment;
using Velvivio.Model.Intervention.Attachment;
using Velvivio.Model.Intervention.Raw;
using Velvivio.Service.Settings;
using Velvivio.Toolkit;
using Velvivio.Toolkit.Environment;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.Helper;

namespace Velvivio.Service.Intervention.Attachment
{
    public class InterventionAttachmentService : IInterventionAttachmentService
    {
        private readonly IInterventionAttachmentCache _attachmentCache;
        private readonly IInterventionAttachmentRequest _attachmentRequest;
        private readonly ISettingsService _settingsService;
        private readonly IEnvironment _environment;

        public InterventionAttachmentService(IInterventionAttachmentCache attachmentCache,
                                             ISettingsService settingsService,
                                             IInterventionAttachmentRequest attachmentRequest,
                                             IEnvironment environment)
        {
            _attachmentCache = attachmentCache;
            _attachmentRequest = attachmentRequest;
            _settingsService = settingsService;
            _environment = environment;
        }

        public async Task<IInterventionAttachmentInfo> Get(Guid attachmentId)
        {
            // BuildAttachmentInfo is passed as the converter from the stored raw row to the
            // returned info object.
            var raw = await _attachmentCache.Find(attachmentId, BuildAttachmentInfo).ConfigureAwait(false);
            return raw;
        }

        public async Task<IList<IInterventionAttachmentInfo>> GetByInterventionId(Guid interventionId)
        {
            // The raw row keeps InterventionId as a string, so the Guid is formatted once outside
            // the predicate. Rows match only if they were stored in the same default
            // Guid.ToString() form: lowercase with hyphens.
            var sInterventionId = interventionId.ToString();
            var raw = await _attachmentCache.Select(e => e.InterventionId == sInterventionId, BuildAttachmentInfo).ConfigureAwait(false);
            return raw;
        }

        public async Task<IRight<string>> SaveAttachment(IInterventionAttachmentInfo attachment)
        {
            var serverUri = await _settingsService.GetServerUri().ConfigureAwait(false);
            var content = await _attachmentRequest.DownloadAttachmentFile(serverUri, attachment).ConfigureAwait(false);
            // A failed download returns an empty Left before any directory or file is created, so
            // nothing is left on disk.
            if (!content.IsRight)
            {
                return Either.Left<string>();
            }

            var fileInfo = GetFileInfo(attachment);
            // The per-intervention attachments folder may not exist yet when the first attachment
            // of an intervention is saved.
            if (!IOHelper.IsDirectoryExists(fileInfo.DirectoryName))
            {
                IOHelper.CreateDirectory(fileInfo.DirectoryName);
            }

            // The downloaded bytes are wrapped in a stream so the same stream-based
            // IOHelper.WriteFile used by ReplaceAttachment can write them. The stream is disposed
            // when the method ends.
            await using var stream = new MemoryStream(content.R);
            IOHelper.WriteFile(fileInfo.FullName, stream);

            // On success the Right carries the full local path built by GetFileInfo.
            return Either.Right(fileInfo.FullName);
        }

        public async Task<bool> ReplaceAttachment(IInterventionAttachmentInfo attachment, Stream content)
        {
            var fileInfo = GetFileInfo(attachment);
            // Replacing only applies to an attachment already saved locally. If the file is
            // absent, false is returned without contacting the server.
            if (!IOHelper.IsFileExists(fileInfo.FullName))
            {
                return false;
            }

            // The local file is overwritten before the server update. If Update then returns
            // false, the local copy already holds the new content.
            IOHelper.WriteFile(fileInfo.FullName, content);

            var serverUri = await _settingsService.GetServerUri().ConfigureAwait(false);
            // The bytes sent are read back from the file just written, so the server receives what
            // is now on disk.
            var fileBytes = IOHelper.GetFileBytes(fileInfo.FullName);
            var result = await _attachmentRequest.Update(serverUri, attachment, fileBytes).ConfigureAwait(false);

            return result;
        }

        public async Task<bool> New(IInterventionAttachmentInfo attachment)
        {
            var fileInfo = GetFileInfo(attachment);
            // The caller must have placed the file at the GetFileInfo path beforehand. Otherwise
            // nothing is sent and false is returned.
            if (!IOHelper.IsFileExists(fileInfo.FullName))
            {
                return false;
            }

            var serverUri = await _settingsService.GetServerUri().ConfigureAwait(false);
            var fileBytes = IOHelper.GetFileBytes(fileInfo.FullName);
            var result = await _attachmentRequest.New(serverUri, attachment, fileBytes).ConfigureAwait(false);
            if (!result)
            {
                return false;
            }

            // The cache row is added only after the server accepted the new attachment, so a
            // refused upload leaves the cache unchanged.
            var raw = attachment.ToRaw();
            await _attachmentCache.Insert(raw).ConfigureAwait(false);
            return true;
        }

        public async Task<bool> Update(IInterventionAttachmentInfo attachment)
        {
            var serverUri = await _settingsService.GetServerUri().ConfigureAwait(false);
            // No file content is sent here, unlike ReplaceAttachment, which passes the file bytes
            // to the same request.
            var result = await _attachmentRequest.Update(serverUri, attachment, null).ConfigureAwait(false);
            if (!result)
            {
                return false;
            }

            var raw = attachment.ToRaw();
            await _attachmentCache.Insert(raw).ConfigureAwait(false);
            return true;
        }

        public async Task<bool> Delete(IInterventionAttachmentInfo attachment)
        {
            var serverUri = await _settingsService.GetServerUri().ConfigureAwait(false);
            var result = await _attachmentRequest.Delete(serverUri, attachment).ConfigureAwait(false);
            if (!result)
            {
                return false;
            }

            // Order is server, then cache, then file. A refused server delete leaves both the
            // cache entry and the local file in place.
            await _attachmentCache.Remove(attachment.AttachmentId).ConfigureAwait(false);

            var fileInfo = GetFileInfo(attachment);
            IOHelper.DeleteFile(fileInfo.FullName);

            return true;
        }

        /// <summary>
        /// Example: with DocumentsFolder "/docs", intervention id I, attachment id A and extension
        /// ".pdf", the result is /docs/Velvivio/interventions/I/attachments/A.pdf.
        /// </summary>
        public FileInfo GetFileInfo(IInterventionAttachmentInfo attachment)
        {
            // Path is documents folder/Velvivio/interventions/<job id>/attachments.
            var directory = Path.Combine($"{_environment.DocumentsFolder}/Velvivio/interventions/{attachment.InterventionId}/attachments");
            // The extension is appended with no separator, so any dot must already be part of
            // FileExtension.
            var file = $"{attachment.AttachmentId}{attachment.FileExtension}";

            var fileInfo = new FileInfo(Path.Combine(directory, file));
            return fileInfo;
        }

        public async Task UpdateCache(IEnumerable<InterventionAttachmentRaw> attachments)
        {
            // Raw rows, typically taken from the server, are inserted as they are, with no
            // conversion through BuildAttachmentInfo.
            await _attachmentCache.Insert(attachments).ConfigureAwait(false);
        }

        private IInterventionAttachmentInfo BuildAttachmentInfo(InterventionAttachmentRaw attachment)
        {
            // Guid.Parse throws a FormatException on a malformed id, so a bad row fails rather
            // than being skipped.
            var id = Guid.Parse(attachment.Id);
            var interventionId = Guid.Parse(attachment.InterventionId);

            return new InterventionAttachmentInfo(id, interventionId, attachment.Name.TryTrim(), attachment.FileExtension.TryTrim());
        }
    }
}
