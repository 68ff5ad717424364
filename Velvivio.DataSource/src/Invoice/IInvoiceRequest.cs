using System;
using System.IO;
using System.Threading.Tasks;
using Velvivio.Model;
using Velvivio.Model.Invoice;
using Velvivio.Model.Invoice.Json;
using Velvivio.Model.Invoice.PaymentMethod;
using Velvivio.Model.Invoice.Raw;
using Velvivio.Model.Invoice.Status;
using Velvivio.Toolkit;

namespace Velvivio.DataSource.Invoice
{
    /// <summary>
    /// Request about invoice
    /// </summary>
    public interface IInvoiceRequest
    {
        /// <summary>
        /// Get invoices
        /// </summary>
        /// <param name="serverUri">The server uri</param>
        /// <param name="page">The page</param>
        /// <param name="fromDate">From what date</param>
        /// <returns>Invoice</returns>
        Task<IRight<PaginateData<InvoiceRaw>>> Get(Uri serverUri, int page, DateTime fromDate);

        /// <summary>
        /// Get invoice with the given intervention id
        /// </summary>
        /// <param name="serverUri">The server uri</param>
        /// <param name="interventionId">The intervention id</param>
        /// <returns>The invoice</returns>
        Task<IRight<InvoiceRaw>> GetFromIntervention(Uri serverUri, Guid interventionId);
        
        /// <summary>
        /// Get conflicts for validation the given invoice
        /// </summary>
        /// <param name="serverUri">The server uri</param>
        /// <param name="invoiceId">The invoice id</param>
        /// <returns>True if validate is available</returns>
        Task<IRight<InvoiceValidateAvailableJson>> GetValidateAvailable(Uri serverUri, Guid invoiceId);
        
        /// <summary>
        /// Download the given invoice pdf
        /// </summary>
        /// <param name="serverUri">The server uri</param>
        /// <param name="invoiceId">The invoice id</param>
        /// <returns>The pdf</returns>
        Task<IRight<Stream>> DownloadPdf(Uri serverUri, Guid invoiceId);
        
        /// <summary>
        /// Create a new invoice for the intervention
        /// </summary>
        /// <param name="serverUri">The server uri</param>
        /// <param name="invoiceToCreate">The invoice to create</param>
        /// <returns>True if create done with success</returns>
        Task<(RequestResultEnum result, IRight<InvoiceConflictJson> conflict)> NewForIntervention(Uri serverUri, IInvoiceForInterventionToCreate invoiceToCreate);
        
        /// <summary>
        /// Update the status of the given invoice
        /// </summary>
        /// <param name="serverUri">The server uri</param>
        /// <param name="invoiceId">The invoice id</param>
        /// <param name="status">The status</param>
        /// <returns>True if update done with success</returns>
        Task<bool> UpdateStatus(Uri serverUri, Guid invoiceId, InvoiceStatusEnum status);

        /// <summary>
        /// Update the payment method of the given invoice
        /// </summary>
        /// <param name="serverUri">The server uri</param>
        /// <param name="invoiceId">The invoice id</param>
        /// <param name="paymentMethod">The payment method</param>
        /// <returns>True if update done with success</returns>
        Task<bool> UpdatePaymentMethod(Uri serverUri, Guid invoiceId, InvoicePaymentMethodEnum paymentMethod);

        /// <summary>
        /// Generate the pdf
        /// </summary>
        /// <param name="serverUri">The server uri</param>
        /// <param name="invoiceId">The invoice id</param>
        /// <returns>True if generation done with success</returns>
        Task<bool> GeneratePdf(Uri serverUri, Guid invoiceId);
        
        /// <summary>
        /// Validate the invoice
        /// </summary>
        /// <param name="serverUri">The server uri</param>
        /// <param name="invoiceId">The invoice id</param>
        /// <param name="interventionId">The intervention id</param>
        /// <param name="validateAt">The validation date</param>
        /// <param name="userId">The user id</param>
        /// <param name="ignoreMultiRepairmenPrerequisites">Ignore multi repairmen prerequisites</param>
        /// <param name="onlineOnly">The online only flag</param>
        /// <returns>True if validate done with success</returns>
        Task<bool> ValidateByCompany(Uri serverUri, Guid invoiceId, Guid? interventionId, DateTime validateAt,
            Guid userId, bool ignoreMultiRepairmenPrerequisites, bool onlineOnly);

        /// <summary>
        /// Validate the invoice
        /// </summary>
        /// <param name="serverUri">The server uri</param>
        /// <param name="invoiceId">The invoice id</param>
        /// <param name="interventionId">The intervention id</param>
        /// <param name="validateAt">The validation date</param>
        /// <param name="signature">The signature</param>
        /// <param name="signedBy">The signed by name</param>
        /// <param name="ignoreMultiRepairmenPrerequisites">Ignore multi repairmen prerequisites</param>
        /// <param name="onlineOnly">The online only flag</param>
        /// <returns>True if validate done with success</returns>
        Task<bool> ValidateByClient(Uri serverUri, Guid invoiceId, Guid? interventionId, DateTime validateAt,
            Stream signature, string signedBy, bool ignoreMultiRepairmenPrerequisites, bool onlineOnly);
    }
}
