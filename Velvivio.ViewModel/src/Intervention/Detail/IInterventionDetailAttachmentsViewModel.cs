/*
 * Loads the attachments of an intervention; CountAttachments is write-only display text.
 */
using System.Threading.Tasks;
using Velvivio.Model.Intervention;

namespace Velvivio.ViewModel.Intervention.Detail
{
	public interface IInterventionDetailAttachmentsViewModel
	{
		string CountAttachments { set; }

		Task LoadAttachments(IIntervention intervention);
	}
}
