/*
 * Wraps a customer record in a new thumbnail view model, making one instance per call and keeping
 * no state or services.
 */
using Velvivio.Model.Customer;

namespace Velvivio.ViewModel.Customer.Factory
{
    public class CustomerThumbnailViewModelFactory : ICustomerThumbnailViewModelFactory
    {
        public ICustomerThumbnailViewModel CreateViewModel(ICustomerInfo customerInfo)
        {
            return new CustomerThumbnailViewModel(customerInfo);
        }
    }
}
