/*
 * Creates a customer thumbnail view model that wraps one customer info model.
 */
using Velvivio.Model.Customer;

namespace Velvivio.ViewModel.Customer.Factory
{
    public interface ICustomerThumbnailViewModelFactory
    {
        ICustomerThumbnailViewModel CreateViewModel(ICustomerInfo customerInfo);
    }
}
