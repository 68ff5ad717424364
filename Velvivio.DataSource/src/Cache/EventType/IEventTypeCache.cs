namespace Velvivio.DataSource.Cache.EventType;

using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Collections.Generic;

using Velvivio.Model.EventType;
using Velvivio.Model.EventType.Raw;
using Velvivio.DataSource.Cache.SQLite;

/// <summary>
/// Event type cache interface.
/// </summary>
public interface IEventTypeCache
    : IManageCache<EventTypeMetadataRaw>,
        IRemoveCache,
        IMetadataCache<EventTypeMetadataRaw>
{
    /// <summary>
    /// Inserts the specified event types into the cache.
    /// </summary>
    Task Insert(IEnumerable<EventTypeRaw> eventTypes);

    /// <summary>
    /// Selects event type information from the cache.
    /// </summary>
    Task<IList<IEventType>> Select<TKey>(
        Expression<Func<EventTypeRaw, bool>> predicateExpr,
        Expression<Func<EventTypeRaw, TKey>> orderExpr,
        Func<EventTypeRaw, IEventType> builder);

    /// <summary>
    /// Removes an event type from the cache.
    /// </summary>
    Task Remove(Guid id);
}
