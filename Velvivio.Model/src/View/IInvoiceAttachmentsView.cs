/*
 * Lists an invoice's attachments and is set up asynchronously from its id.
 */
using System;
using System.Threading.Tasks;

namespace Velvivio.Model.View
{
    public interface IInvoiceAttachmentsView : IView
    {
        Task Initialize(Guid invoiceId);
    }
}
