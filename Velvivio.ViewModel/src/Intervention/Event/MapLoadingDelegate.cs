/*
 * Signature of the intervention map's loading event; it has the same shape as the customer one but
 * lives in a separate namespace.
 */
namespace Velvivio.ViewModel.Intervention.Event
{
	public delegate void MapLoadingDelegate(object sender, EventMapArgs e);
}
