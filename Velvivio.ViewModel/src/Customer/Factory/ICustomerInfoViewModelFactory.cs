/*
 * Creates a customer info view model without arguments; its data arrives later through Initialize.
 */
namespace Velvivio.ViewModel.Customer.Factory
{
	public interface ICustomerInfoViewModelFactory
	{
		ICustomerInfoViewModel CreateViewModel();
	}
}
