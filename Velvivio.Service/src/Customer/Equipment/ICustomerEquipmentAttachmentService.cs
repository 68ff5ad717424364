/*
 * Attachment handling for customer equipment: lookup by attachment or equipment id, save, create,
 * delete one, and delete all for a client and equipment pair.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Velvivio.Model.Customer.Equipment;
using Velvivio.Toolkit;

namespace Velvivio.Service.Customer.Equipment
{
	public interface ICustomerEquipmentAttachmentService
	{
		Task<ICustomerEquipmentAttachmentInfo> Get(Guid attachmentId);
		Task<IList<ICustomerEquipmentAttachmentInfo>> GetByEquipmentId(Guid equipmentId);
		Task<IRight<string>> SaveAttachment(ICustomerEquipmentAttachmentInfo attachment);
		Task<bool> New(ICustomerEquipmentAttachmentInfo attachment);
		Task<bool> Delete(ICustomerEquipmentAttachmentInfo attachment);
		Task DeleteAll(Guid clientId, Guid equipmentId);

		/// <summary>
		/// ExportPdfAsImage returns no result. GetThumbnailFileInfo and GetFileInfo are synchronous
		/// and resolve a FileInfo without awaiting.
		/// </summary>
		Task ExportPdfAsImage(ICustomerEquipmentAttachmentInfo attachment);
		FileInfo GetThumbnailFileInfo(ICustomerEquipmentAttachmentInfo attachment);
		FileInfo GetFileInfo(ICustomerEquipmentAttachmentInfo attachment);
	}
}
