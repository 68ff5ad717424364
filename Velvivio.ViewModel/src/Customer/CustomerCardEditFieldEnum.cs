/*
 * Names the customer card sections that can be edited, one value per section.
 */
namespace Velvivio.ViewModel.Customer
{
	public enum CustomerCardEditFieldEnum
	{
		InterventionAddress,
		BillingAddress,
		Contact,
		Notes
	}
}
