/*
 * Intervention attachment view model that adds its model, an icon and an asynchronous
 * DisplayAction to the shared Name.
 */
using System.Threading.Tasks;
using Velvivio.Model.Intervention.Attachment;
using Velvivio.ViewModel.Attachment;

namespace Velvivio.ViewModel.Intervention.Detail
{
	public interface IInterventionAttachmentViewModel : IAttachmentViewModel
	{
		IInterventionAttachmentInfo Attachment { get; }

		string Icon { get; }

		Task DisplayAction();
	}
}
