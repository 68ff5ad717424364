/*
 * Builds the view's custom initialization for showing one intervention attachment's details.
 */
using Velvivio.Model.Intervention.Attachment;
using Velvivio.Model.View;

namespace Velvivio.ViewModel.Intervention.Detail
{
	public interface IInterventionAttachmentDetailsViewModel
	{
		CustomInitialization Initialization(IInterventionAttachmentInfo attachment);
	}
}
