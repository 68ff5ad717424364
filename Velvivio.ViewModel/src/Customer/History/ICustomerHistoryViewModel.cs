/*
 * Pages through a customer's history. LoadHistory returns a tuple of an integer and the thumbnails
 * loaded for a customer id. StartItems, ShowLoadMore and the found, busy and item-visibility flags
 * carry the paging and view state.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Velvivio.ViewModel.Customer.History
{
	public interface ICustomerHistoryViewModel
	{
		Task<Tuple<int, IEnumerable<ICustomerHistoryThumbnailViewModel>>> LoadHistory(Guid customerId);

		int StartItems { get; set; }

		bool IsResultFound { get; set; }

		bool IsActionRunning { get; set; }

		bool ShowLoadMore { get; set; }

		bool ShowItems { get; set; }
	}
}
