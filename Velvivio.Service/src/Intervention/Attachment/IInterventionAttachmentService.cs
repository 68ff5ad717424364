/*
 * Intervention attachment handling: lookup by attachment or intervention id, local FileInfo
 * resolution, save, content replacement, creation, update, deletion, and a cache refresh from raw
 * attachments.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Velvivio.Model.Intervention.Attachment;
using Velvivio.Model.Intervention.Raw;
using Velvivio.Toolkit;

namespace Velvivio.Service.Intervention.Attachment
{
	public interface IInterventionAttachmentService
	{
		Task<IInterventionAttachmentInfo> Get(Guid attachmentId);
		Task<IList<IInterventionAttachmentInfo>> GetByInterventionId(Guid interventionId);
		FileInfo GetFileInfo(IInterventionAttachmentInfo attachment);
		Task<IRight<string>> SaveAttachment(IInterventionAttachmentInfo attachment);
		/// <summary>
		/// Unlike the other changing calls, this one also takes the new content as a Stream. It
		/// returns a bool, as New, Update and Delete do.
		/// </summary>
		Task<bool> ReplaceAttachment(IInterventionAttachmentInfo attachment, Stream content);
		Task<bool> New(IInterventionAttachmentInfo attachment);
		Task<bool> Update(IInterventionAttachmentInfo attachment);
		Task<bool> Delete(IInterventionAttachmentInfo attachment);

		Task UpdateCache(IEnumerable<InterventionAttachmentRaw> attachments);
	}
}
