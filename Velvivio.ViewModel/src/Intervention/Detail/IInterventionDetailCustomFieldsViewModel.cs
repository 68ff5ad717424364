/*
 * Custom fields tab. Initialize receives the connected user and the intervention, LoadCustomFields
 * loads asynchronously, SetBadge takes a count, and CanEditCustomFields is read-only.
 */
using System.Threading.Tasks;
using Velvivio.Model.Intervention;
using Velvivio.Model.User;

namespace Velvivio.ViewModel.Intervention.Detail
{
	public interface IInterventionDetailCustomFieldsViewModel
	{
		void Initialize(IUser connectedUser, IIntervention intervention);

		Task LoadCustomFields();

		void SetBadge(int count);

		bool CanEditCustomFields { get; }
	}
}
