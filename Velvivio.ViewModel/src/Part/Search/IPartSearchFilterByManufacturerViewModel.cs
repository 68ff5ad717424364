/*
 * Declares a manufacturer filter whose data load returns an awaitable Task.
 */
using System.Threading.Tasks;

namespace Velvivio.ViewModel.Part.Search
{
    public interface IPartSearchFilterByManufacturerViewModel
    {
        Task LoadData();
    }
}
