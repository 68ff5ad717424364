/*
 * A service delivery list set up with a flag for selection mode.
 */
namespace Velvivio.Model.View
{
    public interface IServiceDeliveryListView : IView
    {
        void Initialize(bool isSelectMode);
    }
}
