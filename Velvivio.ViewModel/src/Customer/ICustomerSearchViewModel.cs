/*
 * Customer search contract. ExecuteSearch takes the search term plus flags for running it now and
 * for resetting the results. LoadCustomersOnDemandCommand loads more customers on demand.
 */
using System.Windows.Input;
using Velvivio.Model.View;

namespace Velvivio.ViewModel.Customer
{
	public interface ICustomerSearchViewModel
	{
		ICommand LoadCustomersOnDemandCommand { get; }

		string Search { get; }

		bool IsAppeared { get; set; }

		void ExecuteSearch(string search, bool executeNow, bool reset);

		CustomInitialization Initialization();
	}
}
