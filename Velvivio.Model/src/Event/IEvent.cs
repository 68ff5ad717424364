/*
 * A scheduled event for a user, extending IScheduledTask. It holds the current and previous
 * status, start and end times, a comment and the selected type. Only status and comment have
 * mutators. ToRaw exports it and Clone returns another IEvent. GetTimeAppointmentLabel builds a
 * Xamarin.Forms FormattedString using the caller's color, font size and font attributes.
 */
using Velvivio.Model.Event.Raw;
using Velvivio.Model.Event.Status;
using Velvivio.Model.Event.Type;
using Velvivio.Model.ScheduledTask;
using Velvivio.Model.User;
using System;
using Xamarin.Forms;

namespace Velvivio.Model.Event
{
    public interface IEvent : IScheduledTask
    {
        Guid Id { get; }
        IUser User { get; }
        Guid? RecurrenceId { get; }
        EventStatusEnum PreviousStatus { get; }
        EventStatusEnum Status { get; }
        DateTime StartDateTime { get; }
        DateTime EndDateTime { get; }
        string Comment { get; }
        IEventTypeSelected Type { get; }

        FormattedString GetTimeAppointmentLabel(Color textColor, double fontSize, FontAttributes fontAttributes);
        void UpdateStatus(EventStatusEnum status);
        void UpdateComment(string comment);
        EventRaw ToRaw();
        IEvent Clone();
    }
}
