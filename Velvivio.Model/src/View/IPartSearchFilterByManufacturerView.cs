/*
 * Set up from the manufacturer text being searched.
 */
namespace Velvivio.Model.View
{
    public interface IPartSearchFilterByManufacturerView : IView
    {
        void Initialize(string manufacturerSearched);
    }
}
