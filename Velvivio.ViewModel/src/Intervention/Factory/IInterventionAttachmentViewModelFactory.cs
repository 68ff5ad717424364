/*
 * Creates an intervention attachment view model synchronously from the connected user, the owning
 * intervention and the attachment model.
 */
using Velvivio.Model.Intervention;
using Velvivio.Model.Intervention.Attachment;
using Velvivio.Model.User;
using Velvivio.ViewModel.Intervention.Detail;

namespace Velvivio.ViewModel.Intervention.Factory
{
	public interface IInterventionAttachmentViewModelFactory
	{
		IInterventionAttachmentViewModel CreateViewModel(IUser connectedUser, IIntervention intervention, IInterventionAttachmentInfo attachment);
	}
}
