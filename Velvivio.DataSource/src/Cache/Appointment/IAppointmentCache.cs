/*
 * Contract for the appointment cache. It adds single and batch inserts, filtered and ordered
 * selects, lookup by a set of ids and removal by id to the shared manage, remove and metadata
 * cache contracts keyed on AppointmentMetadataRaw.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Velvivio.DataSource.Cache.SQLite;
using Velvivio.Model.Appointment;
using Velvivio.Model.Appointment.Calendar;
using Velvivio.Model.Appointment.Raw;

namespace Velvivio.DataSource.Cache.Appointment
{
    public interface IAppointmentCache : IManageCache<AppointmentMetadataRaw>, IRemoveCache, IMetadataCache<AppointmentMetadataRaw>
    {
        Task Insert(AppointmentRaw appointment);
        Task Insert(IEnumerable<AppointmentRaw> calendarAppointments);

        Task<IList<CalendarInterventionAppointment>> Select(Expression<Func<AppointmentRaw, bool>> predicateExpr, Func<AppointmentRaw, Task<CalendarInterventionAppointment>> builder);
        Task<IList<IAppointment>> Select<TKey>(Expression<Func<AppointmentRaw, bool>> predicateExpr, Expression<Func<AppointmentRaw, TKey>> orderExpr, Func<AppointmentRaw, IAppointment> builder);
        /// <summary>
        /// Ids here are passed as strings, while Remove takes a Guid.
        /// </summary>
        Task<IList<IAppointment>> Find(IEnumerable<string> ids, Func<AppointmentRaw, IAppointment> builder);

        Task Remove(Guid id);
    }
}
