/*
 * Keeps equipment attachments in step across the server, a local cache and files under the
 * documents folder. Reads come only from the cache, and BuildEquipmentAttachmentInfo maps each raw
 * row to an info object. SaveAttachment downloads a file from the server and writes it to disk.
 * New uploads a file that is already on disk and then caches it. Delete asks the server first and
 * only then clears the cache and the files. Every path comes from GetDirectoryInfo, so an
 * attachment and a PDF's JPEG thumbnail share one directory per client and equipment.
 */
using Velvivio.DataSource.Cache.Customer.Equipment;
using Velvivio.DataSource.Customer.Equipment;
using Velvivio.Model.Customer.Equipment;
using Velvivio.Model.Customer.Raw;
using Velvivio.Model.Document.Attachment;
using Velvivio.Service.Settings;
using Velvivio.Toolkit;
using Velvivio.Toolkit.Environment;
using Velvivio.Toolkit.Helper;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Velvivio.Service.Customer.Equipment
{
    public class CustomerEquipmentAttachmentService : ICustomerEquipmentAttachmentService
    {
        private readonly ICustomerEquipmentAttachmentCache _equipmentAttachmentCache;
        private readonly ICustomerEquipmentAttachmentRequest _equipmentAttachmentRequest;
        private readonly ISettingsService _settingsService;
        private readonly IEnvironment _environment;

        public CustomerEquipmentAttachmentService(ICustomerEquipmentAttachmentCache equipmentAttachmentCache,
            ICustomerEquipmentAttachmentRequest equipmentAttachmentRequest,
            ISettingsService settingsService,
            IEnvironment environment)
        {
            _equipmentAttachmentCache = equipmentAttachmentCache;
            _equipmentAttachmentRequest = equipmentAttachmentRequest;
            _settingsService = settingsService;
            _environment = environment;
        }

        public async Task<ICustomerEquipmentAttachmentInfo> Get(Guid attachmentId)
        {
            // This reads only the cache, which is given the mapper to turn the matching raw row
            // into an info object; no server call is made.
            return await _equipmentAttachmentCache.Find(attachmentId, BuildEquipmentAttachmentInfo);
        }

        public async Task<IList<ICustomerEquipmentAttachmentInfo>> GetByEquipmentId(Guid equipmentId)
        {
            // Raw rows hold ids as strings, so the Guid is turned into its default string form and
            // compared by plain string equality. Only rows stored in that same form match.
            var sEquipmentId = equipmentId.ToString();
            return await _equipmentAttachmentCache.Select(e => e.EquipmentId == sEquipmentId,
                BuildEquipmentAttachmentInfo);
        }

        public async Task<IRight<string>> SaveAttachment(ICustomerEquipmentAttachmentInfo attachment)
        {
            var server = await _settingsService.GetServerUri();
            // The server URI is read from settings on every call, so a changed setting applies to
            // the next download.
            var result = await _equipmentAttachmentRequest.DownloadFile(server, attachment);
            // A failed download returns Left before any directory or file is created, so nothing
            // is written to disk.
            if (!result.IsRight) return Either.Left<string>();

            var file = GetFileInfo(attachment);
            // The per-equipment directory may not exist yet for the first attachment of an
            // equipment.
            if (!IOHelper.IsDirectoryExists(file.DirectoryName))
            {
                IOHelper.CreateDirectory(file.DirectoryName);
            }

            await using (var stream = new MemoryStream(result.R))
            {
                IOHelper.WriteFile(file.FullName, stream);
            }

            // The thumbnail step must follow the write, because ExportPdfAsImage reads the PDF
            // from the path given by GetFileInfo.
            if (attachment.FileType == FileTypeEnum.Pdf)
            {
                await ExportPdfAsImage(attachment);
            }
            return Either.Right(file.FullName);
        }

        public async Task<bool> Delete(ICustomerEquipmentAttachmentInfo attachment)
        {
            var server = await _settingsService.GetServerUri();
            // The server delete comes first. If it is refused, false is returned and the cache row
            // and files stay as they were.
            var result = await _equipmentAttachmentRequest.Delete(server, attachment);
            if (!result) return false;

            await _equipmentAttachmentCache.Remove(attachment.Id);
            IOHelper.DeleteFile(GetFileInfo(attachment).FullName);
            if (attachment.FileType == FileTypeEnum.Pdf)
            {
                // For a non-PDF, GetThumbnailFileInfo returns the main file's own path, so only a
                // PDF has a second file to delete.
                IOHelper.DeleteFile(GetThumbnailFileInfo(attachment).FullName);
            }
            return true;
        }

        public async Task DeleteAll(Guid clientId, Guid equipmentId)
        {
            // No server call is made here. All cache rows for the equipment are removed, then the
            // whole directory, including every file and thumbnail. CustomerEquipmentService.Delete
            // calls this only after the server has confirmed the delete.
            await _equipmentAttachmentCache.RemoveAll(equipmentId);
            IOHelper.DeleteDirectory(GetDirectoryInfo(clientId, equipmentId).FullName);
        }

        public async Task<bool> New(ICustomerEquipmentAttachmentInfo attachment)
        {
            var file = GetFileInfo(attachment);
            // The upload reads the file from the path built by GetFileInfo. If no file is there,
            // false is returned without contacting the server.
            if (!IOHelper.IsFileExists(file.FullName)) return false;

            var server = await _settingsService.GetServerUri();
            var bytes = IOHelper.GetFileBytes(file.FullName);
            var result = await _equipmentAttachmentRequest.New(server, attachment, bytes);
            if (!result) return false;

            // The row is cached only after the server accepts the upload.
            await _equipmentAttachmentCache.Insert(attachment.ToRaw());
            return true;
        }

        public async Task ExportPdfAsImage(ICustomerEquipmentAttachmentInfo attachment)
        {
            var thumbnailFile = GetThumbnailFileInfo(attachment);
            // An existing thumbnail is kept, so saving the same PDF again does not render it
            // again.
            if (IOHelper.IsFileExists(thumbnailFile.FullName)) return;

            var result = await PdfHelper.ExportAsImage(GetFileInfo(attachment), 0);
            // A failed export simply returns: no thumbnail is written and the caller gets no
            // error.
            if (result.IsLeft) return;

            if (!IOHelper.IsDirectoryExists(thumbnailFile.DirectoryName))
            {
                IOHelper.CreateDirectory(thumbnailFile.DirectoryName);
            }
            IOHelper.WriteFile(thumbnailFile.FullName, result.R);
        }

        public FileInfo GetThumbnailFileInfo(ICustomerEquipmentAttachmentInfo attachment)
        {
            var directoryInfo = GetDirectoryInfo(attachment.ClientId, attachment.EquipmentId);
            // A PDF's thumbnail is "{Id}.jpg" next to the PDF. For example, Id X with extension
            // ".pdf" gives X.pdf and X.jpg in one directory.
            if (attachment.FileType == FileTypeEnum.Pdf)
            {
                return new FileInfo(Path.Combine(directoryInfo.FullName, $"{attachment.Id}.jpg"));
            }
            return new FileInfo(Path.Combine(directoryInfo.FullName, $"{attachment.Id}{attachment.FileExtension}"));
        }

        public FileInfo GetFileInfo(ICustomerEquipmentAttachmentInfo attachment)
        {
            var directoryInfo = GetDirectoryInfo(attachment.ClientId, attachment.EquipmentId);
            // The name is Id followed directly by FileExtension with no separator added. A dot
            // appears only if FileExtension carries one, for example ".png" gives "{Id}.png".
            return new FileInfo(Path.Combine(directoryInfo.FullName, $"{attachment.Id}{attachment.FileExtension}"));
        }

        private DirectoryInfo GetDirectoryInfo(Guid clientId, Guid equipmentId)
        {
            // Path layout: Documents/Velvivio/clients/{clientId}/equipments/{equipmentId}. Every
            // attachment file of one equipment lives here, which is what lets DeleteAll remove the
            // whole directory.
            return new DirectoryInfo($"{_environment.DocumentsFolder}/Velvivio/clients/{clientId}/equipments/{equipmentId}");
        }

        private ICustomerEquipmentAttachmentInfo BuildEquipmentAttachmentInfo(CustomerEquipmentAttachmentInfoRaw attachment)
        {
            // Guid.Parse throws FormatException if any of the three ids in the raw row is not a
            // valid Guid.
            var id = Guid.Parse(attachment.Id);
            var clientId = Guid.Parse(attachment.ClientId);
            var equipmentId = Guid.Parse(attachment.EquipmentId);
            return new CustomerEquipmentAttachmentInfo(id, clientId, equipmentId, attachment.Name, attachment.FileExtension);
        }
    }
}
