/*
 * Map detail popup, initialized synchronously from one intervention.
 */
using Velvivio.Model.Intervention;

namespace Velvivio.ViewModel.Intervention.Map
{
	public interface IInterventionMapDetailPopupModel
	{
		void Initialize(IIntervention intervention);
	}
}
