using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Velvivio.Model;
using Velvivio.Model.Invoice.Item;
using Velvivio.Model.Invoice.Item.Json;
using Velvivio.Model.Validator;
using Velvivio.Toolkit;

namespace Velvivio.DataSource.Invoice
{
    /// <summary>
    /// Request about invoice item
    /// </summary>
    public interface IInvoiceItemRequest
    {
        /// <summary>
        /// Get invoice items
        /// </summary>
        /// <param name="serverUri">The server uri</param>
        /// <param name="page">The page</param>
        /// <param name="fromDate">From what date</param>
        /// <returns>Invoice items</returns>
        Task<IRight<PaginateData<InvoiceItemJson>>> Get(Uri serverUri, int page, DateTime fromDate);

        /// <summary>
        /// Get invoice items
        /// </summary>
        /// <param name="serverUri">The server uri</param>
        /// <param name="invoiceId">The invoice id</param>
        /// <returns>Invoice items</returns>
        Task<IRight<InvoicesItemsJson>> Get(Uri serverUri, Guid invoiceId);

        /// <summary>
        /// Create a new invoice item
        /// </summary>
        /// <param name="serverUri">The server uri</param>
        /// <param name="item">The item to create</param>
        /// <returns>True if create done with success</returns>
        Task<bool> New(Uri serverUri, IInvoiceItem item);
        
        /// <summary>
        /// Update the given invoice item
        /// </summary>
        /// <param name="serverUri">The server uri</param>
        /// <param name="item">The item to update</param>
        /// <returns>True if update done with success</returns>
        Task<bool> Update(Uri serverUri, IInvoiceItem item);
        
        /// <summary>
        /// Reorder items of the given invoice
        /// </summary>
        /// <param name="serverUri">The server uri</param>
        /// <param name="invoiceId">The invoice id</param>
        /// <param name="items">The items</param>
        /// <returns>True if reorder done with success</returns>
        Task<bool> Reorder(Uri serverUri, Guid invoiceId, IList<IInvoiceItem> items);
        
        /// <summary>
        /// Valid validator and items of the given invoice
        /// </summary>
        /// <param name="serverUri">The server uri</param>
        /// <param name="invoiceId">The invoice id</param>
        /// <param name="items">The items</param>
        /// <param name="validator">The validator</param>
        /// <returns>True if valid done with success</returns>
        Task<bool> Validate(Uri serverUri, Guid invoiceId, IList<IInvoiceItem> items, IValidatorSummary validator);

        /// <summary>
        /// Delete the given invoice item
        /// </summary>
        /// <param name="serverUri">The server uri</param>
        /// <param name="item">The item to delete</param>
        /// <returns>True if delete done with success</returns>
        Task<bool> Delete(Uri serverUri, IInvoiceItem item);
    }
}
