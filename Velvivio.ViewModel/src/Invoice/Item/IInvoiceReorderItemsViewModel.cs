/*
 * Reordering view for invoice lines, given the invoice id, its current items and the connected
 * user.
 */
using System;
using System.Collections.Generic;
using Velvivio.Model.Invoice.Item;
using Velvivio.Model.User;

namespace Velvivio.ViewModel.Invoice.Item
{
    public interface IInvoiceReorderItemsViewModel
    {
        void Initialize(Guid invoiceId, IList<IInvoiceItem> items, IUser connectedUser);
    }
}
