/*
 * Presents one event as a thumbnail, exposing its type name and colour, user trigram, formatted
 * time label and a status icon for binding. Every property is computed from the event on each read
 * and nothing is cached. After the event is changed in place, UpdateUi must be called to raise
 * change notifications so the bound view re-reads the new values. Initialize has no work to do.
 */
using System.Threading.Tasks;
using Xamarin.Forms;
using Velvivio.ViewModel.ScheduledTask;
using Velvivio.Toolkit.Extensions;
using Velvivio.Model.Event;
using Velvivio.Model.Event.Status;

namespace Velvivio.ViewModel.Event
{
    public class EventThumbnailViewModel : ScheduledTaskThumbnailViewModel
    {
        #region Constructor

        public EventThumbnailViewModel(IEvent @event)
        {
            Event = @event;
        }

        #endregion

        #region Properties

        public IEvent Event { get; }

        #endregion

        #region Public methods

        /// <summary>
        /// Completes immediately; all display data comes from the event given to the constructor.
        /// </summary>
        public override Task Initialize()
        {
            return Task.CompletedTask;
        }

        public string EventName
        {
            get
            {
                return Event.Type.Name;
            }
        }

        public string EventColor
        {
            get
            {
                return Event.Type.Color;
            }
        }

        public bool IsRecurring
        {
            get
            {
                return Event.RecurrenceId != null;
            }
        }

        public Color TextColor
        {
            get
            {
                // Parses the event type's hex colour and derives a text colour to draw on that
                // background.
                return Color.FromHex(Event.Type.Color).GetTextColor();
            }
        }

        public string UserTrigram
        {
            get
            {
                return Event.User.Trigram;
            }
        }

        public FormattedString TimeAppointment
        {
            get
            {
                // Reuses TextColor so the time label matches the other text, drawn at 12 points in
                // bold.
                return Event.GetTimeAppointmentLabel(TextColor, 12d, FontAttributes.Bold);
            }
        }

        public string TimeIcon
        {
            get
            {
                return GetTimeIcon();
            }
        }

        /// <summary>
        /// Raises a notification for each derived property, since none of them changes on its own
        /// when the event is modified.
        /// </summary>
        public void UpdateUi()
        {
            RaisePropertyChanged(nameof(EventName));
            RaisePropertyChanged(nameof(EventColor));
            RaisePropertyChanged(nameof(TextColor));
            RaisePropertyChanged(nameof(UserTrigram));
            RaisePropertyChanged(nameof(TimeAppointment));
            RaisePropertyChanged(nameof(TimeIcon));
            RaisePropertyChanged(nameof(IsRecurring));
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Any status other than planned, ended or cancelled falls back to the plain clock icon.
        /// </summary>
        private string GetTimeIcon()
        {
            // Read on each access of TimeIcon, so a status change appears once UpdateUi has been
            // called.
            switch (Event.Status)
            {
                case EventStatusEnum.Planned:
                    return "fa-hourglass-start";
                case EventStatusEnum.Ended:
                    return "fa-hourglass-end";
                case EventStatusEnum.Cancelled:
                    return "fa-close";
                default:
                    return "fa-clock-o";
            }
        }

        #endregion
    }
}
