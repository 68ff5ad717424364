/*
 * Declares two asynchronous commands for map and request cache display and one plain ICommand for
 * the changelog.
 */
using Velvivio.Toolkit.Command;
using System.Windows.Input;

namespace Velvivio.ViewModel.Planning
{
    public interface IPlanningViewModel
    {
        IAsyncCommand ShowInterventionsMapCommand { get; }
        IAsyncCommand ShowNetworkRequestCacheCommand { get; }
        ICommand ShowChangelogCommand { get; }
    }
}
