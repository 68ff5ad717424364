/*
 * A weekly calendar query that returns CalendarScheduledTask items for the span between the two
 * given dates.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Velvivio.Model.Appointment.Calendar;

namespace Velvivio.Service.Appointment
{
	public interface ICalendarAppointmentService
	{
		Task<IList<CalendarScheduledTask>> Get(DateTime firstDayOfWeek, DateTime lastDayOfWeek);
	}
}
