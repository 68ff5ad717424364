/*
 * Turns an event into an entry for the Telerik calendar, filling the shared base fields and
 * building its texts. The constructor sets dates, the all-day flag and colors first, because
 * BuildDetail, BuildTitleExtended and the extended detail builders read StartDate, EndDate,
 * IsAllDay, Status and TextColor from the instance. The extended detail is HTML on Android and
 * plain text on iOS, and title icons come from Iconize fonts through BuildSpanIconizeIcon.
 */
using System.Text;
using Velvivio.Model.Event;
using Velvivio.Model.Event.Status;
using Velvivio.Model.User;
using Velvivio.Resource;
using Velvivio.Toolkit.Extensions;
using Plugin.Iconize;
using Telerik.XamarinForms.Input;
using Xamarin.Forms;

namespace Velvivio.Model.Appointment.Calendar
{
    public class CalendarEventAppointment : CalendarScheduledTask
    {
        public CalendarEventAppointment(IEvent @event, bool isAllDay, bool adminViewMode)
        {
            ScheduledTaskId = @event.Id;
            // Events have no linked record, unlike interventions, so LinkId stays null.
            LinkId = null;
            UserId = @event.User.Id;
            User = @event.User;
            Status = @event.Status;

            StartDate = @event.StartDateTime;
            EndDate = @event.EndDateTime;
            IsAllDay = isAllDay;
            // Any non-null recurrence id marks the event as recurring.
            IsRecurring = @event.RecurrenceId != null;

            var eventColor = Color.FromHex(@event.Type.Color);
            // Admin view fills the entry with the user's color and outlines it in the event type's
            // color, and other views swap the two. In both cases the text color is derived from
            // the fill.
            if (adminViewMode)
            {
                Color = @event.User.Color;
                TextColor = @event.User.Color.GetTextColor();
                BorderColor = eventColor;
            }
            else
            {
                Color = eventColor;
                TextColor = eventColor.GetTextColor();
                BorderColor = @event.User.Color;
            }

            Title = @event.Type.Name;
            Detail = BuildDetail(@event);
            TitleExtended = BuildTitleExtended(@event);
            // Only Android and iOS assign the extended detail; on any other platform it stays null
            // and DetailExtendedType keeps its default, Text.
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    DetailExtended = BuildDetailExtendedHtml(@event);
                    DetailExtendedType = CustomTextType.Html;
                    break;
                case Device.iOS:
                    DetailExtended = BuildDetailExtendedText(@event);
                    DetailExtendedType = CustomTextType.Text;
                    break;
            }
        }

        public IUser User { get; }
        public EventStatusEnum Status { get; }
        public bool IsRecurring { get; }
        public string DetailExtended { get; private set; }

        private string BuildDetail(IEvent @event)
        {
            var sb = new StringBuilder();
            sb.AppendLine(BuildAppointmentTime(StartDate, EndDate, IsAllDay));
            sb.Append(@event.User.Fullname);
            return sb.ToString();
        }

        /// <summary>
        /// Icons come before the type name in a fixed order: a check box when the event has ended,
        /// a bell on every event, and a refresh icon when it recurs, each followed by a bold space.
        /// </summary>
        private FormattedString BuildTitleExtended(IEvent @event)
        {
            var titleExtended = new FormattedString();
            if (Status == EventStatusEnum.Ended)
            {
                titleExtended.Spans.Add(BuildSpanIconizeIcon("fa-check-square-o", TextColor, 16d));
                titleExtended.Spans.Add(" ", TextColor, 16d, FontAttributes.Bold);
            }
            titleExtended.Spans.Add(BuildSpanIconizeIcon("fa-bell", TextColor, 16d));
            titleExtended.Spans.Add(" ", TextColor, 16d, FontAttributes.Bold);
            if (@event.RecurrenceId != null)
            {
                titleExtended.Spans.Add(BuildSpanIconizeIcon("fa-refresh", TextColor, 16d));
                titleExtended.Spans.Add(" ", TextColor, 16d, FontAttributes.Bold);
            }
            titleExtended.Spans.Add(@event.Type.Name, TextColor, 16d, FontAttributes.Bold);
            return titleExtended;
        }

        /// <summary>
        /// Builds the time, then the comment, then the user's name, with a double line break before
        /// each. The comment part is dropped when the text is empty either before or after
        /// EnsureValidHtml.
        /// </summary>
        private string BuildDetailExtendedHtml(IEvent @event)
        {
            var sb = new StringBuilder();
            sb.Append(BuildAppointmentTime(StartDate, EndDate, IsAllDay));

            var commentHtml = string.Empty;
            if (!@event.Comment.IsNullOrEmpty())
            {
                commentHtml = @event.Comment.EnsureValidHtml();
            }
            if (!commentHtml.IsNullOrEmpty())
            {
                sb.Append("<br><br>");
                sb.Append(commentHtml);
            }

            sb.Append("<br><br>");
            sb.Append(@event.User.Fullname);

            return sb.ToString();
        }

        /// <summary>
        /// Plain-text counterpart of the HTML builder: blank lines replace the double breaks, and
        /// the comment is passed through ScriptTags and CleanupSpaces.
        /// </summary>
        private string BuildDetailExtendedText(IEvent @event)
        {
            var sb = new StringBuilder();
            sb.AppendLine(BuildAppointmentTime(StartDate, EndDate, IsAllDay));
            sb.AppendLine();

            var commentText = string.Empty;
            if (!@event.Comment.IsNullOrEmpty())
            {
                commentText = @event.Comment.ScriptTags().CleanupSpaces();
            }
            if (!commentText.IsNullOrEmpty())
            {
                sb.AppendLine(commentText);
                sb.AppendLine();
            }

            sb.Append(@event.User.Fullname);

            return sb.ToString();
        }

        /// <summary>
        /// Uses 24-hour times, so 8:30 to 14:00 reads 08:30 - 14:00; all-day entries show the
        /// localized AllDay text instead.
        /// </summary>
        private static string BuildAppointmentTime(System.DateTime startDateTime, System.DateTime endDateTime, bool isAllDay)
        {
            return isAllDay ? AppResources.AllDay : $"{startDateTime:HH:mm} - {endDateTime:HH:mm}";
        }
        
        /// <summary>
        /// Returns an empty Span when the key or its font module is not found, so a missing icon
        /// leaves a blank spot and the title is still built.
        /// </summary>
        private Span BuildSpanIconizeIcon(string iconText, Color iconColor, double iconSize)
        {
            var icon = Iconize.FindIconForKey(iconText);
            if (icon == null) return new Span();
            var module = Iconize.FindModuleOf(icon);
            if (module == null) return new Span();
            // Android addresses the font as path#name, iOS by name alone, and other platforms get
            // an empty family.
            var span = new Span
            {
                FontFamily = Device.RuntimePlatform switch
                {
                    Device.Android => module.FontPath + "#" + module.FontName,
                    Device.iOS => module.FontName,
                    _ => string.Empty,
                },
                Text = $"{icon.Character}",
                TextColor = iconColor,
                FontSize = iconSize,
            };
            return span;
        }
    }
}
