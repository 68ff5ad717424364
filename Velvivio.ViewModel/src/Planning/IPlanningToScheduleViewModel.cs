/*
 * Extends the status planning contract with one asynchronous search command.
 */
using Velvivio.Toolkit.Command;

namespace Velvivio.ViewModel.Planning
{
    public interface IPlanningToScheduleViewModel : IPlanningForStatusViewModel
    {
        IAsyncCommand SearchCommand { get; }
    }
}
