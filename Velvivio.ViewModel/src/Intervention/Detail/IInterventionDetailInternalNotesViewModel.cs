/*
 * Internal notes tab. Unlike the custom fields tab, its SetBadge takes only a has-data flag, not a
 * count.
 */
using Velvivio.Model.Intervention;
using Velvivio.Model.User;

namespace Velvivio.ViewModel.Intervention.Detail
{
	public interface IInterventionDetailInternalNotesViewModel
	{
		void Initialize(IUser connectedUser, IIntervention intervention);

		void SetBadge(bool hasData);
	}
}
