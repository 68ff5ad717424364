/*
 * A labor price list set up with a flag for selection mode.
 */
namespace Velvivio.Model.View
{
    public interface ILaborPriceListView : IView
    {
        void Initialize(bool isSelectMode);
    }
}
