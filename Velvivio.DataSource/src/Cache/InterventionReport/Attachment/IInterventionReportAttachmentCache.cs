namespace Velvivio.DataSource.Cache.InterventionReport.Attachment;

using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Collections.Generic;

using Velvivio.Model.InterventionReport.Attachment;
using Velvivio.Model.InterventionReport.Raw;
using Velvivio.DataSource.Cache.SQLite;

/// <summary>
/// Intervention report attachment cache interface.
/// </summary>
public interface IInterventionReportAttachmentCache
    : IManageCache<InterventionReportAttachmentMetadataRaw>,
        IRemoveCache,
        IMetadataCache<InterventionReportAttachmentMetadataRaw>
{
    /// <summary>
    /// Inserts the specified attachments in the cache.
    /// </summary>
    Task Insert(IEnumerable<InterventionReportAttachmentRaw> attachments);

    /// <summary>
    /// Inserts the specified attachment in the cache.
    /// </summary>
    Task Insert(InterventionReportAttachmentRaw attachment);

    /// <summary>
    /// Selects a list of matching attachments.
    /// </summary>
    Task<IList<IInterventionReportAttachmentInfo>> Select(Expression<Func<InterventionReportAttachmentRaw, bool>> predicateExpr,
        Func<InterventionReportAttachmentRaw, IInterventionReportAttachmentInfo> builder);

    /// <summary>
    /// Finds a single attachment info item.
    /// </summary>
    Task<IInterventionReportAttachmentInfo> Find(Guid id,
        Func<InterventionReportAttachmentRaw, IInterventionReportAttachmentInfo> builder);

    /// <summary>
    /// Removes the attachment with the specified id.
    /// </summary>
    Task Remove(Guid id);

    /// <summary>
    /// Removes all attachments of the intervention report with the specified id.
    /// </summary>
    Task RemoveAll(Guid interventionReportId);
}
