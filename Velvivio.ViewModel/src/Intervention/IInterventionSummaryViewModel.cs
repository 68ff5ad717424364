/*
 * Intervention summary view model, initialized asynchronously from one intervention.
 */
using System.Threading.Tasks;
using Velvivio.Model.Intervention;

namespace Velvivio.ViewModel.Intervention
{
	public interface IInterventionSummaryViewModel
	{
		Task Initialize(IIntervention intervention);
	}
}
