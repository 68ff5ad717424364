/*
 * Signature of the customer map's MapLoading event, passing the sender and the map event
 * arguments.
 */
namespace Velvivio.ViewModel.Customer.Event
{
	public delegate void MapLoadingDelegate(object sender, EventMapArgs e);
}
