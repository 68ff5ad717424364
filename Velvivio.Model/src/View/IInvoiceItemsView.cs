/*
 * Lists an invoice's lines and is set up from the invoice id and a view source.
 */
using System;
using System.Threading.Tasks;
using Velvivio.Model.ServiceDelivery;

namespace Velvivio.Model.View
{
    public interface IInvoiceItemsView : IView
    {
        Task Initialize(Guid invoiceId, Document.ViewSourceEnum viewSource);
    }
}
