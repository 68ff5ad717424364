using System;
using System.Threading.Tasks;
using Velvivio.Model;
using Velvivio.Model.Customer.Equipment;
using Velvivio.Model.Customer.Raw;
using Velvivio.Toolkit;

namespace Velvivio.DataSource.Customer.Equipment
{
    /// <summary>
    /// Requests for equipment attachments: paged info, upload, file download and delete.
    /// </summary>
    public interface ICustomerEquipmentAttachmentRequest
    {
        /// <summary>
        /// Return customer equipment attachment info based on the Corvette IUser.
        /// </summary>
        /// <param name="serverUri">Corvette server uri</param>
        /// <param name="page">Asked Response Page</param>
        /// <param name="fromDate">Retrieve only data where the creation date or last update
        /// date is later than the one specified in this property</param>
        /// <returns>All updated customer equipment attachment from after date</returns>
        Task<IRight<PaginateData<CustomerEquipmentAttachmentInfoRaw>>> Get(Uri serverUri, int page, DateTime fromDate);

        /// <summary>
        /// Post a new attachment info to Corvette remote server
        /// </summary>
        /// <param name="serverUri">Corvette server uri</param>
        /// <param name="attachment">Attachment info</param>
        /// <param name="fileContent">File content</param>
        Task<bool> New(Uri serverUri, ICustomerEquipmentAttachmentInfo attachment, byte[] fileContent);

        /// <summary>
        /// Downloads the file bytes for one attachment.
        /// </summary>
        Task<IRight<byte[]>> DownloadFile(Uri serverUri, ICustomerEquipmentAttachmentInfo attachment);

        /// <summary>
        /// Deletes the attachment on the server. The bool carries no failure detail.
        /// </summary>
        Task<bool> Delete(Uri serverUri, ICustomerEquipmentAttachmentInfo attachment);
    }
}
