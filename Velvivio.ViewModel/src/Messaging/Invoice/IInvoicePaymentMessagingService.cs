/*
 * Declares one Bind and On pair carrying a Guid from the invoice PDF view model.
 */
using Velvivio.ViewModel.Invoice;
using System;

namespace Velvivio.ViewModel.Messaging.Invoice
{
    public interface IInvoicePaymentMessagingService
    {
        void BindSetPayment(Action<IInvoicePdfViewModel, Guid> callback);
        void OnSetPayment(IInvoicePdfViewModel sender, Guid interventionId);
    }
}
