/*
 * Invoice attachments are kept in three places: cached records, files under the documents folder,
 * and the server at the configured server URI. Reads come only from the cache, where each raw
 * record is turned into an info object by BuildAttachmentInfo. SaveAttachment downloads a file
 * into the local path, while ReplaceAttachment and New need that local file to exist already
 * before its bytes are sent. New, Update and Delete change the cache only after the server call
 * reports success, and GetFileInfo gives the one path all file steps share.
 */
using Velvivio.DataSource.Cache.Invoice.Attachment;
using Velvivio.DataSource.Invoice.Attachment;
using Velvivio.Model.Document.Attachment;
using Velvivio.Model.Invoice.Attachment;
using Velvivio.Model.Invoice.Attachment.Raw;
using Velvivio.Service.Settings;
using Velvivio.Toolkit;
using Velvivio.Toolkit.Environment;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.Helper;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Velvivio.Service.Invoice.Attachment
{
    public class InvoiceAttachmentService : IInvoiceAttachmentService
    {
        /// <summary>
        /// Holds the attachment records that Get and GetAttachment read and that New, Update and
        /// Delete change.
        /// </summary>
        private readonly IInvoiceAttachmentCache _attachmentCache;
        /// <summary>
        /// Makes the server calls, each given the server URI read from settings just before.
        /// </summary>
        private readonly IInvoiceAttachmentRequest _attachmentRequest;
        private readonly ISettingsService _settingsService;
        private readonly IEnvironment _environment;

        public InvoiceAttachmentService(
            IInvoiceAttachmentCache attachmentCache,
            ISettingsService settingsService,
            IInvoiceAttachmentRequest attachmentRequest,
            IEnvironment environment)
        {
            _attachmentCache = attachmentCache;
            _attachmentRequest = attachmentRequest;
            _settingsService = settingsService;
            _environment = environment;
        }

        public async Task<IList<IInvoiceAttachmentInfo>> Get(Guid invoiceId)
        {
            // The raw record keeps InvoiceId as text, so the Guid is turned into a string first; a
            // record stored in another text form of the same Guid would not match this equality
            // test.
            var sInvoiceId = invoiceId.ToString();
            return await _attachmentCache.Select(
                predicateExpr: e => e.InvoiceId == sInvoiceId,
                builder: BuildAttachmentInfo)
                .ConfigureAwait(false);
        }

        public async Task<IInvoiceAttachmentInfo> GetAttachment(Guid attachmentId)
        {
            return await _attachmentCache.Find(
                id: attachmentId,
                builder: BuildAttachmentInfo)
                .ConfigureAwait(false);
        }

        public async Task<IRight<string>> SaveAttachment(IInvoiceAttachmentInfo attachment)
        {
            var serverUri = await _settingsService.GetServerUri().ConfigureAwait(false);
            var downloadAttachmentFile = await _attachmentRequest.DownloadAttachmentFile(serverUri, attachment).ConfigureAwait(false);
            // On a failed download nothing is written and the caller gets a Left carrying no path.
            if (!downloadAttachmentFile.IsRight)
            {
                return Either.Left<string>();
            }

            //
            // save the attachment
            //
            var attachmentFile = GetFileInfo(attachment);
            // The folder is per invoice, so it may not exist yet for the first attachment of an
            // invoice.
            if (!IOHelper.IsDirectoryExists(attachmentFile.DirectoryName))
            {
                IOHelper.CreateDirectory(attachmentFile.DirectoryName);
            }

            // WriteFile takes a stream, so the downloaded bytes are wrapped in one.
            await using (var stream = new MemoryStream(downloadAttachmentFile.R))
            {
                IOHelper.WriteFile(attachmentFile.FullName, stream);
            }

            return Either.Right(attachmentFile.FullName);
        }

        public async Task<bool> ReplaceAttachment(IInvoiceAttachmentInfo attachment, Stream content)
        {
            var fileInfo = GetFileInfo(attachment);
            // Replacing is only possible for an attachment already saved locally; otherwise false
            // is returned without contacting the server.
            if (!IOHelper.IsFileExists(fileInfo.FullName))
            {
                return false;
            }

            //
            // first step, update the local attachment file
            //
            IOHelper.WriteFile(fileInfo.FullName, content);

            //
            // second step, send the updated file to the server
            //
            var serverUri = await _settingsService.GetServerUri().ConfigureAwait(false);
            // The bytes are read back from the file just written rather than from content, so the
            // server gets what is on disk. The local file stays changed even when the server
            // update returns false, and the cache is not touched here.
            var fileBytes = IOHelper.GetFileBytes(fileInfo.FullName);

            return await _attachmentRequest.Update(
                serverUri: serverUri,
                attachment: attachment,
                fileContent: fileBytes)
                .ConfigureAwait(false);
        }

        public async Task<bool> New(IInvoiceAttachmentInfo attachment)
        {
            var fileInfo = GetFileInfo(attachment);
            if (!IOHelper.IsFileExists(fileInfo.FullName))
            {
                return false;
            }

            var serverUri = await _settingsService.GetServerUri().ConfigureAwait(false);
            var fileBytes = IOHelper.GetFileBytes(fileInfo.FullName);
            
            // The cache record is inserted only after the server accepts the new attachment, so a
            // false result leaves the cache as it was.
            if (!await _attachmentRequest.New(
                serverUri: serverUri, 
                attachment: attachment, 
                fileContent: fileBytes)
                .ConfigureAwait(false))
            {
                return false;
            }

            await _attachmentCache.Insert(attachment.ToRaw()).ConfigureAwait(false);
            return true;
        }

        public async Task<bool> Update(IInvoiceAttachmentInfo attachment)
        {
            var serverUri = await _settingsService.GetServerUri().ConfigureAwait(false);
           
            // Unlike ReplaceAttachment, no file content is passed here.
            if (!await _attachmentRequest.Update(
                serverUri: serverUri,
                attachment: attachment,
                fileContent: null)
                .ConfigureAwait(false))
            {
                return false;
            }

            // Insert is also used for an existing record, as it is in New.
            await _attachmentCache.Insert(attachment.ToRaw()).ConfigureAwait(false);
            return true;
        }

        public async Task<bool> Delete(IInvoiceAttachmentInfo attachment)
        {
            var serverUri = await _settingsService.GetServerUri().ConfigureAwait(false);

            if (!await _attachmentRequest.Delete(
                serverUri: serverUri,
                attachment: attachment)
                .ConfigureAwait(false))
            {
                return false;
            }

            // If the server delete fails, neither the cache entry nor the local file is touched.
            await _attachmentCache.Remove(attachment.AttachmentId).ConfigureAwait(false);

            //
            // now delete the local file
            //
            IOHelper.DeleteFile(GetFileInfo(attachment).FullName);
            return true;
        }

        /// <summary>
        /// The path is built from the ids alone, for example
        /// DocumentsFolder/Velvivio/invoices/{invoiceId}/attachments/{attachmentId}.pdf, so every
        /// method finds the same file for the same attachment.
        /// </summary>
        public FileInfo GetFileInfo(IInvoiceAttachmentInfo attachment)
        {
            // The extension is appended as it is, so it must carry its leading dot: ".pdf" with id
            // 1b2c… gives "1b2c….pdf".
            return new FileInfo(
                fileName: Path.Combine(
                    path1: $"{_environment.DocumentsFolder}/Velvivio/invoices/{attachment.InvoiceId}/attachments",
                    path2: $"{attachment.AttachmentId}{attachment.FileExtension}")
            );
        }

        private IInvoiceAttachmentInfo BuildAttachmentInfo(InvoiceAttachmentRaw attachment)
        {
            // Guid.Parse throws a FormatException for an id that is not a valid Guid.
            var attachmentId = Guid.Parse(attachment.Id);
            var invoiceId = Guid.Parse(attachment.InvoiceId);
            var displayType = AttachmentDisplayTypeHelper.ToEnum(attachment.DisplayType);

            // Name and extension are trimmed; the extension matters because GetFileInfo joins it
            // straight onto the attachment id to form the file name.
            return new InvoiceAttachmentInfo(
                attachmentId: attachmentId,
                invoiceId: invoiceId,
                name: attachment.Name.TryTrim(),
                fileExtension: attachment.FileExtension.TryTrim(),
                displayType: displayType,
                isAddedInAppendix: attachment.IsAddedInAppendix
            );
        }
    }
}
