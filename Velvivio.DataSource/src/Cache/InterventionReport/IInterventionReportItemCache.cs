namespace Velvivio.DataSource.Cache.InterventionReport;

using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Collections.Generic;

using Velvivio.Model.InterventionReport.Item;
using Velvivio.Model.InterventionReport.Item.Raw;
using Velvivio.DataSource.Cache.SQLite;

/// <summary>
/// Intervention report item cache interface.
/// </summary>
public interface IInterventionReportItemCache
    : IManageCache<InterventionReportItemMetadataRaw>,
        IRemoveCache,
        IMetadataCache<InterventionReportItemMetadataRaw>
{
    /// <summary>
    /// Inserts the specified intervention report item in the cache.
    /// </summary>
    Task Insert(InterventionReportItemRaw interventionReportItem);

    /// <summary>
    /// Inserts the specified intervention report items in the cache.
    /// </summary>
    Task Insert(IEnumerable<InterventionReportItemRaw> interventionReportItems);

    /// <summary>
    /// Selects intervention report items with a specified predicate.
    /// </summary>
    Task<IList<IInterventionReportItem>> Select<TKey>(Expression<Func<InterventionReportItemRaw, bool>> predicateExpr,
        Expression<Func<InterventionReportItemRaw, TKey>> orderExpr,
        Func<InterventionReportItemRaw, IInterventionReportItem> builder);

    /// <summary>
    /// Gets an intervention report item with the specified id.
    /// </summary>
    Task<IInterventionReportItem> Get(Guid id, Func<InterventionReportItemRaw, IInterventionReportItem> builder);

    /// <summary>
    /// Removes an intervention report item with the specified id.
    /// </summary>
    Task Remove(Guid id);

    /// <summary>
    /// Removes all intervention report item with the specified intervention report id.
    /// </summary>
    Task RemoveAll(Guid interventionReportId);
}
