using System;
using System.Threading.Tasks;
using Velvivio.Model;
using Velvivio.Model.Intervention.Attachment;
using Velvivio.Model.Intervention.Raw;
using Velvivio.Toolkit;

namespace Velvivio.DataSource.Intervention.Attachment
{
    /// <summary>
    /// Request about intervention attachment
    /// </summary>
    public interface IInterventionAttachmentRequest
    {
        /// <summary>
        /// Get attachments
        /// </summary>
        /// <param name="serverUri">The server uri</param>
        /// <param name="page">the page</param>
        /// <param name="fromDate">From what date</param>
        /// <returns>Attachments</returns>
        Task<IRight<PaginateData<InterventionAttachmentRaw>>> Get(Uri serverUri, int page, DateTime fromDate);

        /// <summary>
        /// Download attachment file
        /// </summary>
        /// <param name="serverUri">The server uri</param>
        /// <param name="attachment">The attachment</param>
        /// <returns>The attachment file content</returns>
        Task<IRight<byte[]>> DownloadAttachmentFile(Uri serverUri, IInterventionAttachmentInfo attachment);

        /// <summary>
        /// Create a new attachment
        /// </summary>
        /// <param name="serverUri">The server uri</param>
        /// <param name="attachment">The attachment to create</param>
        /// <param name="fileContent">The file content of the attachment</param>
        /// <returns>True if create done with success</returns>
        Task<bool> New(Uri serverUri, IInterventionAttachmentInfo attachment, byte[] fileContent);

        /// <summary>
        /// Update the given attachment
        /// </summary>
        /// <param name="serverUri">The server uri</param>
        /// <param name="attachment">The attachment info to update</param>
        /// <param name="fileContent">The file content of the attachment</param>
        /// <returns>True if update done with success</returns>
        Task<bool> Update(Uri serverUri, IInterventionAttachmentInfo attachment, byte[] fileContent = null);
        
        /// <summary>
        /// Delete the given attachment
        /// </summary>
        /// <param name="serverUri">The server uri</param>
        /// <param name="attachment">The attachment info to delete</param>
        /// <returns>True if delete done with success</returns>
        Task<bool> Delete(Uri serverUri, IInterventionAttachmentInfo attachment);
    }
}
