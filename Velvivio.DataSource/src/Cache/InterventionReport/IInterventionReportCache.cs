namespace Velvivio.DataSource.Cache.InterventionReport;

using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Collections.Generic;

using Velvivio.Model.InterventionReport;
using Velvivio.Model.InterventionReport.Raw;
using Velvivio.DataSource.Cache.SQLite;

/// <summary>
/// Intervention report cache interface.
/// </summary>
public interface IInterventionReportCache
    : IManageCache<InterventionReportMetadataRaw>,
        IRemoveCache,
        IMetadataCache<InterventionReportMetadataRaw>
{
    /// <summary>
    /// Inserts the specified intervention report in the cache.
    /// </summary>
    Task Insert(InterventionReportRaw interventionReport);

    /// <summary>
    /// Inserts the specified intervention reports in the cache.
    /// </summary>
    Task Insert(IEnumerable<InterventionReportRaw> interventionReports);

    /// <summary>
    /// Selects intervention reports with a specified predicate.
    /// </summary>
    Task<IList<IInterventionReport>> Select(Expression<Func<InterventionReportRaw, bool>> predicateExpr,
        Func<InterventionReportRaw, IInterventionReport> builder);

    /// <summary>
    /// Gets an intervention report with the specified id.
    /// </summary>
    Task<IInterventionReport> Get(Guid id, Func<InterventionReportRaw, IInterventionReport> builder);

    /// <summary>
    /// Returns true if an intervention report with the specified id exists in the cache. It takes
    /// only the id and no builder, so callers can check for a report without building it as Get
    /// does.
    /// </summary>
    Task<bool> IsExist(Guid id);

    /// <summary>
    /// Removes an intervention report with the specified id.
    /// </summary>
    Task Remove(Guid id);
}
