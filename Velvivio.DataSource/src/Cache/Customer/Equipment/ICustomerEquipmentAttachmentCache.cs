namespace Velvivio.DataSource.Cache.Customer.Equipment;

using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Collections.Generic;

using Velvivio.Model.Customer.Equipment;
using Velvivio.Model.Customer.Raw;
using Velvivio.DataSource.Cache.SQLite;

/// <summary>
/// Cache interface for customer equipment attachment information.
/// </summary>
public interface ICustomerEquipmentAttachmentCache
    : IManageCache<CustomerEquipmentAttachmentInfoMetadataRaw>,
    IRemoveCache,
    IMetadataCache<CustomerEquipmentAttachmentInfoMetadataRaw>
{
    /// <summary>
    /// Inserts an attachment item.
    /// </summary>
    Task Insert(CustomerEquipmentAttachmentInfoRaw attachment);

    /// <summary>
    /// Inserts attachment items.
    /// </summary>
    Task Insert(IEnumerable<CustomerEquipmentAttachmentInfoRaw> attachments);

    /// <summary>
    /// Finds an attachment info with the matching id.
    /// </summary>
    Task<ICustomerEquipmentAttachmentInfo> Find(
        Guid id,
        Func<CustomerEquipmentAttachmentInfoRaw, ICustomerEquipmentAttachmentInfo> builder);

    /// <summary>
    /// Selects attachment info's with the matching predicate.
    /// </summary>
    Task<IList<ICustomerEquipmentAttachmentInfo>> Select(
        Expression<Func<CustomerEquipmentAttachmentInfoRaw, bool>> predicateExpr,
        Func<CustomerEquipmentAttachmentInfoRaw, ICustomerEquipmentAttachmentInfo> builder);

    /// <summary>
    /// Removes the attachment with the specified id.
    /// </summary>
    Task Remove(Guid id);

    /// <summary>
    /// Removes all attachments of the equipment with the specified id.
    /// </summary>
    Task RemoveAll(Guid equipmentId);
}
