/*
 * Prepares validation of an intervention attachment from a file path and name plus the existing
 * attachment list.
 */
using System.Collections.Generic;
using Velvivio.Model.Intervention.Attachment;

namespace Velvivio.ViewModel.Intervention.Detail
{
	public interface IInterventionAttachmentValidationViewModel
	{
		void Initialize(string path, string name, IList<IInterventionAttachmentInfo> attachments);
	}
}
