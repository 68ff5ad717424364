/*
 * Customer card contract: Initialization sets up the view for a customer id, and LoadData loads
 * that customer asynchronously.
 */
using System;
using System.Threading.Tasks;
using Velvivio.Model.View;

namespace Velvivio.ViewModel.Customer.Details
{
	public interface ICustomerCardViewModel
	{
		CustomInitialization Initialization(Guid customerId);

		Task LoadData(Guid customerId);
	}
}
