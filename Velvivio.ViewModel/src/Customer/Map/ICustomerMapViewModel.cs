/*
 * Map view model for one customer. Initialize takes the customer, LoadMap loads asynchronously and
 * MapLoading notifies listeners. The read-only OriginalPin sits beside the settable CurrentPin,
 * with CanSave and CanUndo flags.
 */
using System.Threading.Tasks;
using Velvivio.Model.Customer;
using Velvivio.Model.Geocoding;
using Velvivio.ViewModel.Customer.Event;

namespace Velvivio.ViewModel.Customer.Map
{
	public interface ICustomerMapViewModel
	{
		event MapLoadingDelegate MapLoading;

		void Initialize(ICustomerInfo customerInfo);

		Task LoadMap();

		bool CanSave { get; set; }

		bool CanUndo { get; set; }

		IPinExtended OriginalPin { get; }

		IPinExtended CurrentPin { get; set; }
	}
}
