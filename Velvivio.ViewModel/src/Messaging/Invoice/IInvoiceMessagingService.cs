/*
 * Declares add, update and reorder events for invoice items as matching Bind and On pairs.
 */
using Velvivio.Model.Invoice.Item;
using Velvivio.ViewModel.Invoice;
using Velvivio.ViewModel.Invoice.Item;
using System;
using System.Collections.Generic;

namespace Velvivio.ViewModel.Messaging.Invoice
{
    public interface IInvoiceMessagingService
    { 
        void BindAddItem(Action<IInvoiceItemDetailViewModel, IInvoiceItem> callback);
        void BindUpdateItem(Action<IInvoiceItemDetailViewModel, IInvoiceItem> callback);
        /// <summary>
        /// The reorder callback receives the full item list together with the reorder view model,
        /// whereas add and update pass one item from the detail view model.
        /// </summary>
        void BindReorderItems(Action<IInvoiceReorderItemsViewModel, IList<IInvoiceItem>> callback);

        void OnAddItem(IInvoiceItemDetailViewModel sender, IInvoiceItem item);
        void OnUpdateItem(IInvoiceItemDetailViewModel sender, IInvoiceItem item);
        void OnReorderItems(IInvoiceReorderItemsViewModel sender, IList<IInvoiceItem> items);
    }
}
