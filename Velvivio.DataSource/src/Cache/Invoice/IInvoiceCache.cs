namespace Velvivio.DataSource.Cache.Invoice;

using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Collections.Generic;

using Velvivio.Model.Invoice;
using Velvivio.Model.Invoice.Raw;
using Velvivio.DataSource.Cache.SQLite;

/// <summary>
/// Invoice cache interface.
/// </summary>
public interface IInvoiceCache
    : IManageCache<InvoiceMetadataRaw>,
        IRemoveCache,
        IMetadataCache<InvoiceMetadataRaw>
{
    /// <summary>
    /// Inserts a specified invoice in the cache.
    /// </summary>
    Task Insert(InvoiceRaw invoice);

    /// <summary>
    /// Inserts the specified invoices in the cache.
    /// </summary>
    Task Insert(IEnumerable<InvoiceRaw> invoices);

    /// <summary>
    /// Selects invoices from the cache.
    /// </summary>
    Task<IList<IInvoice>> Select(Expression<Func<InvoiceRaw, bool>> predicateExpr,
        Func<InvoiceRaw, IInvoice> builder);

    /// <summary>
    /// Gets an invoice from the cache.
    /// </summary>
    Task<IInvoice> Get(Guid id, Func<InvoiceRaw, IInvoice> builder);

    /// <summary>
    /// Removes an invoice from the cache.
    /// </summary>
    Task Remove(Guid id);

    /// <summary>
    /// Returns true if the specified invoice exists in the cache.
    /// </summary>
    Task<bool> IsExist(Guid id);
}
