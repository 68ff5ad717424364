/*
 * Customer requests tab, initialized with the connected user and the intervention.
 */
using Velvivio.Model.Intervention;
using Velvivio.Model.User;

namespace Velvivio.ViewModel.Intervention.Detail
{
	public interface IInterventionDetailCustomerRequestsViewModel
	{
		void Initialize(IUser connectedUser, IIntervention intervention);
	}
}
