namespace Velvivio.DataSource.Cache.Event;

using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Collections.Generic;

using Velvivio.Model.Event;
using Velvivio.Model.Event.Raw;
using Velvivio.Model.Appointment.Calendar;

using Velvivio.DataSource.Cache.SQLite;

/// <summary>
/// Cache interface for event information.
/// </summary>
public interface IEventCache
    : IManageCache<EventMetadataRaw>,
        IRemoveCache,
        IMetadataCache<EventMetadataRaw>
{
    /// <summary>
    /// Inserts an event in the cache.
    /// </summary>
    Task Insert(EventRaw @event);

    /// <summary>
    /// Inserts events in the cache.
    /// </summary>
    Task Insert(IEnumerable<EventRaw> events);

    /// <summary>
    /// Selects events from the cache.
    /// </summary>
    Task<IList<IEvent>> Select<TKey>(
        Expression<Func<EventRaw, bool>> predicateExpr,
        Func<EventRaw, Task<IEvent>> builder);

    /// <summary>
    /// Selects events from the cache.
    /// </summary>
    Task<IList<CalendarEventAppointment>> Select(
        Expression<Func<EventRaw, bool>> predicateExpr,
        Func<EventRaw, Task<CalendarEventAppointment>> builder);

    /// <summary>
    /// Remove an event from the cache.
    /// </summary>
    Task Remove(Guid id);
}
