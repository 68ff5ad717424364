/*
 * Equipments tab for an intervention. LoadEquipments loads the observable Equipments list, and the
 * link and close-popup commands drive the view. CountEquipments is write-only display text, while
 * CanAdd, HasEquipments and IsActionRunning are read-only states.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Velvivio.Model.Intervention;
using Velvivio.Toolkit.Controls;

namespace Velvivio.ViewModel.Intervention.Detail
{
	public interface IInterventionDetailEquipmentsViewModel
	{
		ICommand LinkEquipmentCommand { get; }

		ICommand ClosePopupCommand { get; }

		ExtendedObservableCollection<IInterventionEquipmentViewModel> Equipments { get; }

		string CountEquipments { set; }

		bool IsActionRunning { get; }

		bool CanAdd { get; }

		bool HasEquipments { get; }

		Task LoadEquipments(IIntervention intervention);
	}
}
