/*
 * Creates a history thumbnail from one history entry, also handing over the whole list of
 * intervention types rather than a single one.
 */
using System.Collections.Generic;
using Velvivio.Model.Customer.History;
using Velvivio.Model.Intervention.Type;
using Velvivio.ViewModel.Customer.History;

namespace Velvivio.ViewModel.Customer.Factory
{
	public interface ICustomerHistoryThumbnailViewModelFactory
	{
		ICustomerHistoryThumbnailViewModel CreateViewModel(ICustomerHistory customerHistory, IList<IInterventionType> interventionTypes);
	}
}
