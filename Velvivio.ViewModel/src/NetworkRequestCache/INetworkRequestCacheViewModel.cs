/*
 * Declares a list view model with two observable collections of cached request items, result,
 * end-of-list and running flags, an awaitable GetList and a load-on-demand command.
 */
using Velvivio.Model.HttpRequest.Base;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Velvivio.ViewModel.NetworkRequestCache
{
    public interface INetworkRequestCacheViewModel
    {
        ObservableCollection<INetworkRequestCacheItemViewModel> Requests { get; }
        ObservableCollection<INetworkRequestCacheItemViewModel> CurrentList { get; }
        bool IsResultFound { get; }
        bool IsEndOfList { get; }
        bool IsActionRunning { get; }

        Task GetList();

        ICommand LoadOnDemandCommand { get; }
    }
}
