namespace Velvivio.DataSource.Cache.Intervention.Attachment;

using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Collections.Generic;

using Velvivio.Model.Intervention.Attachment;
using Velvivio.Model.Intervention.Raw;
using Velvivio.DataSource.Cache.SQLite;

/// <summary>
/// Intervention attachment cache interface.
/// </summary>
public interface IInterventionAttachmentCache
    : IManageCache<InterventionAttachmentMetadataRaw>,
        IRemoveCache,
        IMetadataCache<InterventionAttachmentMetadataRaw>
{
    /// <summary>
    /// Inserts the specified attachments in the cache.
    /// </summary>
    Task Insert(IEnumerable<InterventionAttachmentRaw> attachments);

    /// <summary>
    /// Inserts the specified attachment in the cache.
    /// </summary>
    Task Insert(InterventionAttachmentRaw attachment);

    /// <summary>
    /// Selects all attachments matching the specified predicate.
    /// </summary>
    Task<IList<IInterventionAttachmentInfo>> Select(Expression<Func<InterventionAttachmentRaw, bool>> predicateExpr,
        Func<InterventionAttachmentRaw, IInterventionAttachmentInfo> builder);

    /// <summary>
    /// Gets the attachment info with the specified id.
    /// </summary>
    Task<IInterventionAttachmentInfo> Find(Guid id,
        Func<InterventionAttachmentRaw, IInterventionAttachmentInfo> builder);

    /// <summary>
    /// Removes the attachment with the matching id.
    /// </summary>
    Task Remove(Guid id);
}
