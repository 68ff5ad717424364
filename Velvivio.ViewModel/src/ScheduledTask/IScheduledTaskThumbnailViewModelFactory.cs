/*
 * Declares a factory producing a concrete thumbnail view model from a scheduled task.
 */
using Velvivio.Model.ScheduledTask;

namespace Velvivio.ViewModel.ScheduledTask
{
    public interface IScheduledTaskThumbnailViewModelFactory
    {
        ScheduledTaskThumbnailViewModel CreateViewModel(IScheduledTask task);
    }
}
