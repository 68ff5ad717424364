/*
 * Gives every scheduled-task thumbnail three sort keys by checking which concrete thumbnail type
 * the instance is. Intervention thumbnails read from the intervention or its current appointment,
 * and event thumbnails read from the event. Any other subtype gets a fixed fallback of 0 or
 * DateTime.MinValue, so all such items share one key.
 */
using System;
using System.Threading.Tasks;
using Velvivio.ViewModel.Event;
using Velvivio.ViewModel.Intervention;
using Velvivio.Toolkit.ViewModel;

namespace Velvivio.ViewModel.ScheduledTask
{
    public abstract class ScheduledTaskThumbnailViewModel : ViewModelBase
    {
        #region Public properties

        /// <summary>
        /// Starts false and is only ever set to true by SetAsNew; nothing here clears it.
        /// </summary>
        public bool IsNew { get; private set; }

        #endregion

        #region Public methods

        public abstract Task Initialize();

        public void SetAsNew()
        {
            IsNew = true;
        }

        public int SortTaskByStatus()
        {
            switch (this)
            {
                case InterventionThumbnailViewModel interventionVM:
                    return (int) interventionVM.Intervention.CurrentAppointment.Status;
                case EventThumbnailViewModel eventVM:
                    return (int) eventVM.Event.Status;
                default:
                    return default;
            }
        }

        public DateTime SortTaskByStartDateTime()
        {
            switch (this)
            {
                case InterventionThumbnailViewModel interventionVM:
                    return interventionVM.Intervention.CurrentAppointment.StartDateTime;
                case EventThumbnailViewModel eventVM:
                    return eventVM.Event.StartDateTime;
                default:
                    return DateTime.MinValue;
            }
        }

        /// <summary>
        /// Events have no creation date here, so they and any other subtype get DateTime.MinValue.
        /// </summary>
        public DateTime SortTaskByCreationDate()
        {
            ScheduledTaskThumbnailViewModel vm = this;
            if (vm is InterventionThumbnailViewModel interventionVM)
            {
                return interventionVM.Intervention.CreationDate;
            }
            
            return DateTime.MinValue;
        }
        #endregion
    }
}
