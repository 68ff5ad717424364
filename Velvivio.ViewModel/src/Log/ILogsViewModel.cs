/*
 * Log view model with a single synchronous Initialize that takes no arguments.
 */
namespace Velvivio.ViewModel.Log
{
    public interface ILogsViewModel
    {
        void Initialize();
    }
}
