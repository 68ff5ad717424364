/*
 * Declares a service delivery list with a read-only Search string, select-mode initialization and
 * search execution.
 */
using Velvivio.Toolkit.ViewModel;

namespace Velvivio.ViewModel.ServiceDelivery
{
    public interface IServiceDeliveryListViewModel
    {
        string Search { get; }

        void Initialize(bool isSelectMode);
        void ExecuteSearch(string search);
    }
}
