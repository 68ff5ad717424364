/*
 * History thumbnails form a tree: each one holds an observable list of child thumbnails.
 */
using System.Collections.ObjectModel;

namespace Velvivio.ViewModel.Customer.History
{
	public interface ICustomerHistoryThumbnailViewModel
	{
		ObservableCollection<ICustomerHistoryThumbnailViewModel> Children { get; }
	}
}
