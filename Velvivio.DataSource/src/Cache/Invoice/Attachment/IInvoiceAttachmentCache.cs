using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Velvivio.DataSource.Cache.SQLite;
using Velvivio.Model.Invoice.Attachment;
using Velvivio.Model.Invoice.Attachment.Raw;

namespace Velvivio.DataSource.Cache.Invoice.Attachment
{
    /// <summary>
    /// Interface for invoice attachment updated from the corvette server.
    /// It is responsible of keeping a cache of invoice attachments updated from
    /// the corvette server.
    /// </summary>
    public interface IInvoiceAttachmentCache : IManageCache<InvoiceAttachmentMetadataRaw>, IRemoveCache,
        IMetadataCache<InvoiceAttachmentMetadataRaw>
    {
        /// <summary>
        /// Insert invoice attachments recently updated from corvette server to cache
        /// </summary>
        /// <param name="attachments">invoice attachments</param>
        Task Insert(IEnumerable<InvoiceAttachmentRaw> attachments);

        /// <summary>
        /// Insert an invoice attachment recently updated from corvette server to cache
        /// </summary>
        /// <param name="attachment">invoice attachment</param>
        Task Insert(InvoiceAttachmentRaw attachment);

        /// <summary>
        /// Select invoice attachment cached that cover specific predicate
        /// </summary>
        /// <param name="predicateExpr">search query predicate</param>
        /// <param name="builder">function that allow to transform <see cref="InvoiceAttachmentRaw"/> to <see cref="IInvoiceAttachmentInfo"/></param>
        /// <returns>Search result</returns>
        Task<IList<IInvoiceAttachmentInfo>> Select(Expression<Func<InvoiceAttachmentRaw, bool>> predicateExpr,
            Func<InvoiceAttachmentRaw, IInvoiceAttachmentInfo> builder);

        /// <summary>
        /// Find specific cached invoice attachment that share same id (cached or corvette id)
        /// </summary>
        /// <param name="id">invoice attachment id</param>
        /// <param name="builder">function that allow to transform <see cref="InvoiceAttachmentRaw"/> to <see cref="IInvoiceAttachmentInfo"/></param>
        Task<IInvoiceAttachmentInfo> Find(Guid id, Func<InvoiceAttachmentRaw, IInvoiceAttachmentInfo> builder);

        /// <summary>
        /// Remove a invoice attachment from local cache using its id (cached or corvette id)
        /// </summary>
        /// <param name="id">invoice attachment id</param>
        Task Remove(Guid id);

        /// <summary>
        /// Remove all attachments that share the same invoice id
        /// </summary>
        /// <param name="invoiceId">invoice id</param>
        Task RemoveAll(Guid invoiceId);
    }
}
