/*
 * Intervention map: LoadMap loads asynchronously, and MapLoading notifies subscribers.
 */
using System.Threading.Tasks;
using Velvivio.ViewModel.Intervention.Event;

namespace Velvivio.ViewModel.Intervention.Map
{
	public interface IInterventionMapViewModel
	{
		event MapLoadingDelegate MapLoading;

		Task LoadMap();
	}
}
