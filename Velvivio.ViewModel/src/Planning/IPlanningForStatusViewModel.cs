/*
 * Declares a planning view model with a settable Date, an observable list of scheduled task
 * thumbnails, refresh methods, and removal of appointments and events.
 */
using Velvivio.Model.Planning;
using Velvivio.Toolkit.Controls;
using Velvivio.ViewModel.ScheduledTask;
using System;
using System.Threading.Tasks;

namespace Velvivio.ViewModel.Planning
{
    public interface IPlanningForStatusViewModel
    {
        /// <summary>
        /// One refresh overload takes a refresh type and the other takes none.
        /// </summary>
        Task RefreshScheduledTasks(ScheduledTaskRefreshTypeEnum refreshType);
        Task RefreshScheduledTasks();
        Task DisplayActionForTask(ScheduledTaskThumbnailViewModel taskThumbnailViewModel);

        Model.User.IUser ConnectedUser { get; set; }
        ExtendedObservableCollection<ScheduledTaskThumbnailViewModel> ScheduledTasksList { get; }

        DateTime NextDateRefresh { get; }

        bool IsRefreshing { get; }
        bool IsActionRunning { get; set; }

        DateTime Date { get; set; }

        /// <summary>
        /// Removal returns a bool, and appointmentId is nullable, so callers may pass null for it.
        /// </summary>
        bool RemoveAppointment(Guid interventionId, Guid? appointmentId);
        bool RemoveEvent(Guid eventId);

        void ForceRefreshAtNextDisplay();
    }
}
