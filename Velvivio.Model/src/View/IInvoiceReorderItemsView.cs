/*
 * Reorders an invoice's lines and receives the invoice id, the items and the connected user.
 */
using System;
using System.Collections.Generic;
using Velvivio.Model.Invoice.Item;
using Velvivio.Model.User;

namespace Velvivio.Model.View
{
    public interface IInvoiceReorderItemsView : IView
    {
        void Initialize(Guid invoiceId, IList<IInvoiceItem> items, IUser connectedUser);
    }
}
