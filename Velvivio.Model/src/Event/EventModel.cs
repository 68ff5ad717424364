/*
 * Holds one calendar event of a user, tracks its status and comment edits, and converts it for
 * display and storage. Edits go through UpdateStatus and UpdateComment, which also drop the
 * recurrence link. PreviousStatus keeps the status from before the last real change. ToRaw
 * flattens the event into strings, and GetTimeAppointmentLabel builds a styled time range for the
 * UI.
 */
namespace Velvivio.Model.Event
{
    using System;

    using Velvivio.Model.Event.Raw;
    using Velvivio.Model.Event.Status;
    using Velvivio.Model.Event.Type;
    using Velvivio.Model.ScheduledTask;
    using Velvivio.Model.User;
    using Velvivio.Resource;
    using Velvivio.Toolkit.Extensions;

    using Newtonsoft.Json;

    using Xamarin.Forms;

    public class EventModel : IEvent, IScheduledTask
    {
        #region CONSTRUCTORS

        public EventModel(Guid id,
                          IUser user,
                          Guid? recurrenceId,
                          DateTime startDateTime,
                          DateTime endDateTime,
                          EventStatusEnum status,
                          IEventTypeSelected type,
                          string comment)
        {
            Id = id;
            User = user;
            RecurrenceId = recurrenceId;
            StartDateTime = startDateTime;
            EndDateTime = endDateTime;
            // PreviousStatus starts equal to Status, so an event that was never updated reports
            // the same value for both.
            PreviousStatus = status;
            Status = status;
            Type = type;
            Comment = comment;
        }
        #endregion

        public Guid Id { get; }

        public IUser User { get; }

        public Guid? RecurrenceId { get; private set; }

        public DateTime StartDateTime { get; }

        public DateTime EndDateTime { get; }

        public EventStatusEnum PreviousStatus { get; private set; }

        public EventStatusEnum Status { get; private set; }

        public IEventTypeSelected Type { get; }

        public string Comment { get; private set; }

        public FormattedString GetTimeAppointmentLabel(Color textColor, double fontSize, FontAttributes fontAttributes)
        {
            if (Status.IsTodo())
            {
                return BuildTimeAppointmentLabel(textColor, fontSize, fontAttributes);
            }
            if (Status.IsDone())
            {
                return BuildTimeAppointmentLabel(textColor, fontSize, fontAttributes);
            }
            else
            {
                return AppResources.NotAvailable.ToFormatted(textColor, fontSize, fontAttributes);
            }
        }

        public void UpdateStatus(EventStatusEnum newStatus)
        {
            if (Status == newStatus)
            {
                return;
            }

            // With RecurrenceId null, an EventToUpdate that reads this event afterwards sends no
            // recurrence target type.
            RecurrenceId = null;
            PreviousStatus = Status;
            Status = newStatus;
        }

        public void UpdateComment(string comment)
        {
            // Unlike UpdateStatus there is no equality check, so even an unchanged comment clears
            // RecurrenceId.
            RecurrenceId = null;
            Comment = comment;
        }

        public EventRaw ToRaw()
        {
            // Guids become strings and a null RecurrenceId stays null. The selected type is stored
            // as a JSON string of its raw form, not as a nested object.
            var raw = new EventRaw
            {
                Id = Id.ToString(),
                UserId = User.Id.ToString(),
                RecurrenceId = RecurrenceId?.ToString(),
                Status = Status.AsString(),
                StartDate = StartDateTime.ToOffsetWithoutTimezone(),
                EndDate = EndDateTime.ToOffsetWithoutTimezone(),
                Comment = Comment,
                Type = JsonConvert.SerializeObject(Type.ToRaw()),
            };
            return raw;
        }

        public IEvent Clone()
        {
            // Passes the current Status as the only status, so the copy's PreviousStatus equals
            // its Status rather than this event's PreviousStatus. User and Type are the same
            // instances, not copies.
            return new EventModel(Id,
                                  User,
                                  RecurrenceId,
                                  StartDateTime, 
                                  EndDateTime,
                                  Status,
                                  Type,
                                  Comment);
        }

        private FormattedString BuildTimeAppointmentLabel(Color textColor, double fontSize, FontAttributes fontAttributes)
        {
            var formattedString = new FormattedString();
            // A same-day event renders as two 24-hour times joined by " - ", such as "09:00 -
            // 17:30". Otherwise each time is followed by its day and month in parentheses, and the
            // two go on separate lines.
            if (StartDateTime.IsSameDay(EndDateTime))
            {
                formattedString.Spans.Add(StartDateTime.ToString("HH:mm"), textColor, fontSize, fontAttributes);
                // The separator always uses FontAttributes.None, so only the times carry the
                // requested attributes.
                formattedString.Spans.Add(" - ", textColor, fontSize, FontAttributes.None);
                formattedString.Spans.Add(EndDateTime.ToString("HH:mm"), textColor, fontSize, fontAttributes);
            }
            else
            {
                formattedString.Spans.Add(StartDateTime.ToString("HH:mm (dd/MM)"), textColor, fontSize, fontAttributes);
                formattedString.Spans.AddLine(fontSize, FontAttributes.None);
                formattedString.Spans.Add(EndDateTime.ToString("HH:mm (dd/MM)"), textColor, fontSize, fontAttributes);
            }

            return formattedString;
        }
    }
}
