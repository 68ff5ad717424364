/*
 * Creates an equipment view model for an intervention asynchronously, from the connected user, the
 * intervention and the intervention equipment model.
 */
using System.Threading.Tasks;
using Velvivio.Model.Intervention;
using Velvivio.Model.Intervention.Equipment;
using Velvivio.Model.User;
using Velvivio.ViewModel.Intervention.Detail;

namespace Velvivio.ViewModel.Intervention.Factory
{
	public interface IInterventionEquipmentViewModelFactory
	{
		Task<IInterventionEquipmentViewModel> CreateViewModel(IUser connectedUser, IIntervention intervention, IInterventionEquipmentInfo interventionEquipment);
	}
}
