/*
 * Creates a new customer info view model on each call; it takes no inputs or dependencies.
 */
namespace Velvivio.ViewModel.Customer.Factory
{
    public class CustomerInfoViewModelFactory : ICustomerInfoViewModelFactory
    {
        public ICustomerInfoViewModel CreateViewModel()
        {
            return new CustomerInfoViewModel();
        }
    }
}
