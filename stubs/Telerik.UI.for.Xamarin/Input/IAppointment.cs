// Stand-in for Telerik UI for Xamarin IAppointment: what the calendar reads from an appointment.
using System;
using Xamarin.Forms;

namespace Telerik.XamarinForms.Input
{
    public interface IAppointment
    {
        DateTime StartDate { get; }

        DateTime EndDate { get; }

        string Title { get; }

        string Detail { get; }

        Color Color { get; }

        bool IsAllDay { get; }
    }
}
