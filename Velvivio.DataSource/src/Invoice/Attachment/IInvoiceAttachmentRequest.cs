using System;
using System.Threading.Tasks;
using Velvivio.Model;
using Velvivio.Model.Invoice.Attachment;
using Velvivio.Model.Invoice.Attachment.Json;
using Velvivio.Toolkit;

namespace Velvivio.DataSource.Invoice.Attachment
{
    /// <summary>
    /// Request about invoice attachment
    /// </summary>
    public interface IInvoiceAttachmentRequest
    {
        /// <summary>
        /// Get attachments
        /// </summary>
        /// <param name="serverUri">The server uri</param>
        /// <param name="page">the page</param>
        /// <param name="fromDate">From what date</param>
        /// <returns>Attachments</returns>
        Task<IRight<PaginateData<InvoiceAttachmentJson>>> Get(Uri serverUri, int page, DateTime fromDate);

        /// <summary>
        /// Get attachments
        /// </summary>
        /// <param name="serverUri">The server uri</param>
        /// <param name="interventionReportId">The invoice id</param>
        /// <returns>Attachments</returns>
        Task<IRight<InvoiceAttachmentsJson>> Get(Uri serverUri, Guid interventionReportId);

        /// <summary>
        /// Download attachment file
        /// </summary>
        /// <param name="serverUri">The server uri</param>
        /// <param name="attachment">The attachment</param>
        /// <returns>The attachment file content</returns>
        Task<IRight<byte[]>> DownloadAttachmentFile(Uri serverUri, IInvoiceAttachmentInfo attachment);

        /// <summary>
        /// Create a new attachment
        /// </summary>
        /// <param name="serverUri">The server uri</param>
        /// <param name="attachment">The attachment to create</param>
        /// <param name="fileContent">The file content of the attachment</param>
        /// <returns>True if create done with success</returns>
        Task<bool> New(Uri serverUri, IInvoiceAttachmentInfo attachment, byte[] fileContent);

        /// <summary>
        /// Update the given attachment
        /// </summary>
        /// <param name="serverUri">The server uri</param>
        /// <param name="attachment">The attachment info to update</param>
        /// <param name="fileContent">The file content of the attachment</param>
        /// <returns>True if update done with success</returns>
        Task<bool> Update(Uri serverUri, IInvoiceAttachmentInfo attachment, byte[] fileContent = null);

        /// <summary>
        /// Delete the given attachment
        /// </summary>
        /// <param name="serverUri">The server uri</param>
        /// <param name="attachment">The attachment info to delete</param>
        /// <returns>True if delete done with success</returns>
        Task<bool> Delete(Uri serverUri, IInvoiceAttachmentInfo attachment);
    }
}
