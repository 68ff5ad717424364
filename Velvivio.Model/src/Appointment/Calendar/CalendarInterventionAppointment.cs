/*
 * Turns an intervention appointment into a Telerik calendar entry whose title names the customer
 * and whose detail lists time, address, intervention type and repairman. The constructor assigns
 * ids, status, dates and colors before calling the builders, since they read Status, TextColor,
 * StartDate, EndDate and IsAllDay from the instance. A missing repairman is allowed: the user
 * fields stay null, white is used for the repairman's color and the name is left out. Unlike
 * events, the extended detail is a FormattedString on every platform.
 */
using System;
using System.Text;
using Velvivio.Model.Appointment.Status;
using Velvivio.Model.Global;
using Velvivio.Model.Intervention;
using Velvivio.Model.Intervention.Priority;
using Velvivio.Model.User;
using Velvivio.Resource;
using Velvivio.Toolkit.Extensions;
using Plugin.Iconize;
using Telerik.XamarinForms.Input;
using Xamarin.Forms;

namespace Velvivio.Model.Appointment.Calendar
{
    public class CalendarInterventionAppointment : CalendarScheduledTask
    {
        public CalendarInterventionAppointment(
            Guid appointmentId,
            IIntervention intervention,
            IUser? repairman,
            System.DateTime appointmentStartDateTime,
            System.DateTime appointmentEndDateTime,
            AppointmentStatusEnum status,
            string startingPoint,
            bool isAllDay,
            bool adminViewMode)
        {
            ScheduledTaskId = appointmentId;
            // LinkId carries the intervention's id, while ScheduledTaskId carries the
            // appointment's.
            LinkId = intervention.Id;
            UserId = repairman?.Id;
            Repairman = repairman;
            InterventionAdress = intervention.Contact?.Address;
            // Without a contact the zip code is an empty string, while InterventionAdress stays
            // null.
            InterventionZipCode = intervention.Contact?.Address.PostalCode ?? string.Empty;
            Status = status;

            StartDate = appointmentStartDateTime;
            EndDate = appointmentEndDateTime;
            IsAllDay = isAllDay;

            var interventionColor = Color.FromHex(intervention.Type.Color);
            // Admin view fills the entry with the repairman's color and borders it with the
            // intervention type's color, and other views swap them. The text color is derived from
            // whichever color fills the entry.
            if (adminViewMode)
            {
                Color = repairman != null ? repairman.Color : Color.FromHex("#FFFFFF");
                TextColor = (repairman != null ? repairman.Color : Color.FromHex("#FFFFFF")).GetTextColor();
                BorderColor = interventionColor;
            }
            else
            {
                Color = interventionColor;
                TextColor = interventionColor.GetTextColor();
                BorderColor = repairman != null ? repairman.Color : Color.FromHex("#FFFFFF");
            }

            Title = BuildTitle(intervention);
            Detail = BuildDetail(intervention, repairman);
            TitleExtended = BuildTitleExtended(intervention);
            DetailExtended = BuildDetailExtended(intervention, repairman, startingPoint);
            DetailExtendedType = CustomTextType.FormattedText;
        }

        public IUser? Repairman { get; }
        public IAddress? InterventionAdress { get; }
        public string InterventionZipCode { get; }
        public AppointmentStatusEnum Status { get; }
        public FormattedString DetailExtended { get; private set; }

        private static string BuildAppointmentTime(
            System.DateTime startDateTime,
            System.DateTime endDateTime,
            bool isAllDay)
        {
            return isAllDay ? AppResources.AllDay : $"{startDateTime:HH:mm} - {endDateTime:HH:mm}";
        }

        /// <summary>
        /// Takes the contact's readable name, then the customer's, then the localized
        /// UnknownCustomer text; a null contact or customer counts as having no name.
        /// </summary>
        private static string BuildTitle(IIntervention intervention)
        {
            var titleSb = new StringBuilder();
            var customerName = intervention.Contact?.ReadableName
                               ?? intervention.Customer?.ReadableName;
            titleSb.Append(customerName ?? AppResources.UnknownCustomer);
            return titleSb.ToString();
        }

        /// <summary>
        /// Builds the bold title with status and warning icons ahead of the customer name, using
        /// the same name fallback as BuildTitle.
        /// </summary>
        private FormattedString BuildTitleExtended(IIntervention intervention)
        {
            var customerName = intervention.Contact?.ReadableName
                               ?? intervention.Customer?.ReadableName;
            var titleExtended = new FormattedString();
            if (Status == AppointmentStatusEnum.Ended)
            {
                titleExtended.Spans.Add(BuildSpanIconizeIcon("fa-check-square-o", TextColor, 16d));
                titleExtended.Spans.Add(" ", TextColor, 16d, FontAttributes.Bold);
            }
            // Medium and High priority each add a flag in its own fixed color rather than
            // TextColor; other priorities add no flag.
            switch (intervention.Priority)
            {
                case InterventionPriorityEnum.Medium:
                    titleExtended.Spans.Add(BuildSpanIconizeIcon("fa-flag", Color.FromHex("FFC107"), 16d));
                    titleExtended.Spans.Add(" ", TextColor, 16d, FontAttributes.Bold);
                    break;
                case InterventionPriorityEnum.High:
                    titleExtended.Spans.Add(BuildSpanIconizeIcon("fa-flag", Color.FromHex("F44336"), 16d));
                    titleExtended.Spans.Add(" ", TextColor, 16d, FontAttributes.Bold);
                    break;
            }
            // A red lock is added only when a customer exists and is blocked; a contact alone
            // never adds it.
            if (intervention.Customer != null && intervention.Customer.IsBlocked)
            {
                titleExtended.Spans.Add(BuildSpanIconizeIcon("fa-lock", Color.Red, 16d));
                titleExtended.Spans.Add(" ", TextColor, 16d, FontAttributes.Bold);
            }
            titleExtended.Spans.Add(customerName ?? AppResources.UnknownCustomer, TextColor, 16d, FontAttributes.Bold);
            return titleExtended;
        }

        /// <summary>
        /// Builds the short detail: the time on the first line, an optional address block after a
        /// blank line, then the intervention type and, if present, the repairman's name, with blank
        /// lines between blocks.
        /// </summary>
        private string BuildDetail(IIntervention intervention, IUser? repairman)
        {
            var interventionAddressStreet = intervention.Contact?.Address.Street;
            var interventionAddressPostalCode = intervention.Contact?.Address.PostalCode;
            var interventionAddressCity = intervention.Contact?.Address.City;

            var sb = new StringBuilder();
            sb.AppendLine(BuildAppointmentTime(StartDate, EndDate, IsAllDay));
            // The address block appears if any one of street, postal code or city is non-empty.
            if (!interventionAddressStreet.IsNullOrEmpty() || !interventionAddressPostalCode.IsNullOrEmpty() || !interventionAddressCity.IsNullOrEmpty())
            {
                sb.AppendLine();
                if (!interventionAddressStreet.IsNullOrEmpty())
                {
                    sb.AppendLine(interventionAddressStreet);
                }
                if (!interventionAddressPostalCode.IsNullOrEmpty() || !interventionAddressCity.IsNullOrEmpty())
                {
                    // Postal code and city share a line joined by a space, so if only one is
                    // present the line starts or ends with that space.
                    sb.AppendLine($"{interventionAddressPostalCode} {interventionAddressCity}");
                }
            }
            sb.AppendLine();
            sb.AppendLine(intervention.Type.Name);
            sb.AppendLine();
            if (repairman != null)
            {
                sb.Append(repairman.Fullname);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Same layout as BuildDetail but built as 12-point spans and preceded by a starting-point
        /// icon. AddLine with no text stands where BuildDetail appends a blank line.
        /// </summary>
        private FormattedString BuildDetailExtended(IIntervention intervention, IUser? repairman, string startingPoint)
        {
            var interventionAddressStreet = intervention.Contact?.Address.Street;
            var interventionAddressPostalCode = intervention.Contact?.Address.PostalCode;
            var interventionAddressCity = intervention.Contact?.Address.City;

            // Only these three exact keys give an icon; any other value, including an empty one,
            // gives no icon and no spacer.
            var startingPointIconName = startingPoint switch
            {
                "from_company" => "fa-building",
                "from_home" => "fa-home",
                "from_previous_client" => "fa-user",
                _ => string.Empty
            };

            var detailExtended = new FormattedString();
            if (!string.IsNullOrEmpty(startingPointIconName))
            {
                detailExtended.Spans.Add(BuildSpanIconizeIcon(startingPointIconName, TextColor, 12d));
                detailExtended.Spans.Add(" ", TextColor, 12d, FontAttributes.None);
            }
            detailExtended.Spans.AddLine(BuildAppointmentTime(StartDate, EndDate, IsAllDay), TextColor, 12d, FontAttributes.None);
            if (!interventionAddressStreet.IsNullOrEmpty() || !interventionAddressPostalCode.IsNullOrEmpty() || !interventionAddressCity.IsNullOrEmpty())
            {
                detailExtended.Spans.AddLine(12d, FontAttributes.None);
                if (!interventionAddressStreet.IsNullOrEmpty())
                {
                    detailExtended.Spans.AddLine(interventionAddressStreet, TextColor, 12d, FontAttributes.None);
                }
                if (!interventionAddressPostalCode.IsNullOrEmpty() || !interventionAddressCity.IsNullOrEmpty())
                {
                    detailExtended.Spans.AddLine($"{interventionAddressPostalCode} {interventionAddressCity}", TextColor, 12d, FontAttributes.None);
                }
            }
            detailExtended.Spans.AddLine(12d, FontAttributes.None);
            detailExtended.Spans.AddLine(intervention.Type.Name, TextColor, 12d, FontAttributes.None);
            if (repairman != null)
            {
                // The name is added without a line end because it closes the text.
                detailExtended.Spans.Add(repairman.Fullname, TextColor, 12d, FontAttributes.None);
            }
            return detailExtended;
        }

        /// <summary>
        /// Same lookup as in the event entry: an unknown icon key or font module gives an empty
        /// Span. The font family is path#name on Android, the name alone on iOS and empty
        /// elsewhere.
        /// </summary>
        private Span BuildSpanIconizeIcon(string iconText, Color iconColor, double iconSize)
        {
            var icon = Iconize.FindIconForKey(iconText);
            if (icon == null) return new Span();
            var module = Iconize.FindModuleOf(icon);
            if (module == null) return new Span();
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
