/*
 * Customer thumbnail that holds one customer model; Update takes a fresh model.
 */
using Velvivio.Model.Customer;

namespace Velvivio.ViewModel.Customer
{
	public interface ICustomerThumbnailViewModel
	{
		ICustomerInfo CustomerInfo { get; }

		void Update(ICustomerInfo customerInfo);
	}
}
