using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Velvivio.DataSource.Cache.SQLite;
using Velvivio.Model.Invoice.Item;
using Velvivio.Model.Invoice.Item.Raw;

namespace Velvivio.DataSource.Cache.Invoice
{
    /// <summary>
    /// Inteface for invoice item cache service
    /// </summary>
    public interface IInvoiceItemCache : IManageCache<InvoiceItemMetadataRaw>, IRemoveCache, IMetadataCache<InvoiceItemMetadataRaw>
    {
        /// <summary>
        /// Insert or update invoice item
        /// </summary>
        /// <param name="invoiceItem">invoice item to insert or update</param>
        Task Insert(InvoiceItemRaw invoiceItem);

        /// <summary>
        /// Insert or update invitem items
        /// </summary>
        /// <param name="invoiceItems">invoice items to insert or update</param>
        Task Insert(IEnumerable<InvoiceItemRaw> invoiceItems);

        /// <summary>
        /// Select invoice items
        /// </summary>
        /// <param name="predicateExpr">search query predicate</param>
        /// <param name="orderExpr">search query order selector</param>
        /// <param name="builder">function that allow to transform <see cref="InvoiceItemRaw"/> to <see cref="IInvoiceItem"/></param>
        /// <typeparam name="TKey">Order key type</typeparam>
        /// <returns>Search result</returns>
        Task<IList<IInvoiceItem>> Select<TKey>(Expression<Func<InvoiceItemRaw, bool>> predicateExpr,
            Expression<Func<InvoiceItemRaw, TKey>> orderExpr,
            Func<InvoiceItemRaw, IInvoiceItem> builder);

        /// <summary>
        /// Get specific invoice item
        /// </summary>
        /// <param name="id">invoice item id</param>
        /// <param name="builder">function that allow to transform <see cref="InvoiceItemRaw"/> to <see cref="IInvoiceItem"/></param>
        Task<IInvoiceItem> Get(Guid id, Func<InvoiceItemRaw, IInvoiceItem> builder);

        /// <summary>
        /// Remove an invoice item
        /// </summary>
        /// <param name="id">invoice item id</param>
        Task Remove(Guid id);

        /// <summary>
        /// Remove all invoice items that share the same invoice id
        /// </summary>
        /// <param name="invoiceId">invoice id</param>
        Task RemoveAll(Guid invoiceId);
    }
}
