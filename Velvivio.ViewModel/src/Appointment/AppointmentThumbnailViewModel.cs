/*
 * Turns a calendar entry, intervention or event, into the read-only display texts of a calendar
 * thumbnail: start time, worker trigram and color, title, duration and place. Every value is
 * computed once in the constructor.
 */
using System;
using Velvivio.Model.Appointment.Calendar;
using Velvivio.Toolkit.Extensions;
using Xamarin.Forms;

namespace Velvivio.ViewModel.Appointment
{
    public class AppointmentThumbnailViewModel
    {
        public AppointmentThumbnailViewModel(CalendarInterventionAppointment intervention)
        {
            StartTime = intervention.StartDate.ToString("HH:mm");
            // A missing repairman gives an empty trigram and a transparent color instead of an
            // exception.
            Trigram = intervention.Repairman?.Trigram ?? string.Empty;
            Color = intervention.Repairman?.Color ?? Color.Transparent;
            Title = intervention.Title;
            Duration = GetDuration(intervention.StartDate, intervention.EndDate);
            // Joins postal code and city with a space; Trim removes the stray space when one part
            // is missing, e.g. no postal code and city "Lyon" gives "Lyon".
            Place = (intervention.InterventionAdress?.PostalCode ?? string.Empty) + " " +
                    (intervention.InterventionAdress?.City ?? string.Empty);
            Place = Place.Trim();
            IsEvent = false;
            IsRecurring = false;
        }

        public AppointmentThumbnailViewModel(CalendarEventAppointment @event)
        {
            StartTime = @event.StartDate.ToString("HH:mm");
            Trigram = @event.User.Trigram;
            Color = @event.User.Color;
            Title = @event.Title;
            // Events have no address, so the place is empty.
            Place = string.Empty;
            Duration = GetDuration(@event.StartDate, @event.EndDate);
            IsEvent = true;
            IsRecurring = @event.IsRecurring;
        }

        public string StartTime { get; }
        public string Trigram { get; }
        public Color Color { get; }
        public string Title { get; }
        public string Duration { get; }
        public string Place { get; }
        public bool IsEvent { get; }
        public bool IsRecurring { get; }

        /// <summary>
        /// Same-day periods read like "09:00 - 10:30"; when the end is on another day its date is
        /// added, e.g. "22:00 - 01:00 (15/03)".
        /// </summary>
        private string GetDuration(DateTime startDate, DateTime endDate)
        {
            var startTime = startDate.ToString("HH:mm");
            var endTime = endDate.ToString("HH:mm");

            if (startDate.IsSameDay(endDate))
            {
                return startTime + " - " + endTime;
            }

            endTime = endDate.ToString("HH:mm (dd/MM)");
            return startTime + " - " + endTime;
        }
    }
}
