/*
 * Invoice operations: lookup, PDF retrieval and generation, creation from an intervention, status
 * moves, and validation by company or client. The Becomes methods move an invoice to in progress,
 * waiting for payment or paid, and the last one also takes a payment method. Lookups return an
 * IEither of a string or the invoice.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Threading.Tasks;
using Velvivio.Model.Invoice;
using Velvivio.Model.Invoice.Item;
using Velvivio.Model.Invoice.PaymentMethod;
using Velvivio.Model.Intervention;
using Velvivio.Model.User;
using Velvivio.Toolkit;

namespace Velvivio.Service.Invoice
{
  public interface IInvoiceService
  {
    Task<IEither<string, IInvoice>> Get(Guid invoiceId);
    
    Task<IEither<string, IInvoice>> GetByInterventionId(Guid interventionId, bool fromCache);

    Task<IEither<string, bool>> GetValidateAvailable(Guid invoiceId);

    /// <summary>
    /// DownloadPdf works from an id, while GetPdfContent takes the loaded invoice.
    /// </summary>
    Task<IRight<Stream>> DownloadPdf(Guid invoiceId);

    /// <summary>
    /// The invoice's PDF as the server prints it.
    /// </summary>
    Task<IRight<Stream>> GetPdfContent(IInvoice invoice);

    Task<IRight<Guid>> Create(IIntervention intervention, IUser connectedUSer);

    Task<bool> BecomesInProgress(IInvoice invoice);

    Task<bool> BecomesWaitingForPayment(IInvoice invoice);

    Task<bool> BecomesPaid(IInvoice invoice, InvoicePaymentMethodEnum paymentMethod);

    Task<bool> ValidateByCompany(IInvoice invoice, IList<IInvoiceItem> items, DateTime validateAt, Guid userId, bool ignoreMultiRepairmenPrerequisites, bool onlineOnly);

    Task<bool> ValidateByClient(IInvoice invoice, IList<IInvoiceItem> items, DateTime validateAt, Stream signature, string signedBy, bool ignoreMultiRepairmenPrerequisites, bool onlineOnly);

    Task<bool> GeneratePdf(Guid invoiceId);
  }
}
