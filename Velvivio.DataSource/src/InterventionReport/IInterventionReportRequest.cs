using System;
using System.IO;
using System.Threading.Tasks;
using Velvivio.Model;
using Velvivio.Model.InterventionReport;
using Velvivio.Model.InterventionReport.Json;
using Velvivio.Model.InterventionReport.Raw;
using Velvivio.Model.Invoice.Json;
using Velvivio.Toolkit;

namespace Velvivio.DataSource.InterventionReport
{
    /// <summary>
    /// Request about intervention report
    /// </summary>
    public interface IInterventionReportRequest
    {
        /// <summary>
        /// Get intervention reports
        /// </summary>
        /// <param name="serverUri">The server uri</param>
        /// <param name="page">The page</param>
        /// <param name="fromDate">From what date</param>
        /// <returns>Intervention reports</returns>
        Task<IRight<PaginateData<InterventionReportRaw>>> Get(Uri serverUri, int page, DateTime fromDate);

        /// <summary>
        /// Get intervention report with the given intervention id
        /// </summary>
        /// <param name="serverUri">The server uri</param>
        /// <param name="interventionId">The intervention id</param>
        /// <returns>The intervention report</returns>
        Task<IRight<InterventionReportRaw>> GetFromIntervention(Uri serverUri, Guid interventionId);
        
        /// <summary>
        /// Get conflicts for validation the given intervention report
        /// </summary>
        /// <param name="serverUri">The server uri</param>
        /// <param name="interventionReportId">The intervention report id</param>
        /// <returns>True if validate is available</returns>
        Task<IRight<InterventionReportValidateAvailableJson>> GetValidateAvailable(Uri serverUri, Guid interventionReportId);
        
        /// <summary>
        /// Download the given intervention report pdf
        /// </summary>
        /// <param name="serverUri">The server uri</param>
        /// <param name="invoiceId">The intervention report id</param>
        /// <returns>The pdf</returns>
        Task<IRight<Stream>> DownloadPdf(Uri serverUri, Guid invoiceId);

        /// <summary>
        /// Create a new intervention report
        /// </summary>
        /// <param name="serverUri">The server uri</param>
        /// <param name="interventionReportToCreate">The intervention report to create</param>
        /// <returns>True if create done with success</returns>
        Task<(RequestResultEnum result, IRight<InterventionReportConflictJson> conflict)> New(Uri serverUri, IInterventionReportToCreate interventionReportToCreate);
        
        /// <summary>
        /// Transfer the given intervention report to an invoice. Like New, it returns a request
        /// result together with conflicts, but the conflicts are invoice conflicts rather than
        /// intervention report conflicts, because the outcome is an invoice.
        /// </summary>
        Task<(RequestResultEnum result, IRight<Model.Invoice.Json.InvoiceConflictJson> conflict)> TransferToInvoice(Uri serverUri, IInterventionReportToTransfer interventionReportToTransfer);
        
        /// <summary>
        /// Validate the intervention report
        /// </summary>
        /// <param name="serverUri">The server uri</param>
        /// <param name="interventionReportId">The intervention report id</param>
        /// <param name="interventionId">The intervention id</param>
        /// <param name="validationDate">The validation date</param>
        /// <param name="userId">The user id</param>
        /// <param name="ignoreMultiRepairmenPrerequisites">Ignore multi repairmen prerequisites</param>
        /// <param name="onlineOnly">The online only flag</param>
        /// <returns>True if valid done with success</returns>
        Task<bool> ValidateByCompany(Uri serverUri, Guid interventionReportId, Guid interventionId, DateTime validationDate,
            Guid userId, bool ignoreMultiRepairmenPrerequisites, bool onlineOnly);
        
        /// <summary>
        /// Validate the intervention report
        /// </summary>
        /// <param name="serverUri">The server uri</param>
        /// <param name="interventionReportId">The intervention report id</param>
        /// <param name="interventionId">The intervention id</param>
        /// <param name="validationDate">The validation date</param>
        /// <param name="signature">The signature</param>
        /// <param name="signedBy">The signed by name</param>
        /// <param name="ignoreMultiRepairmenPrerequisites">Ignore multi repairmen prerequisites</param>
        /// <param name="onlineOnly">The online only flag</param>
        /// <returns>True if valid done with success</returns>
        Task<bool> ValidateByClient(Uri serverUri, Guid interventionReportId, Guid interventionId, DateTime validationDate,
            Stream signature, string signedBy, bool ignoreMultiRepairmenPrerequisites, bool onlineOnly);

        /// <summary>
        /// Generate the pdf
        /// </summary>
        /// <param name="serverUri">The server uri</param>
        /// <param name="interventionReportId">The intervention report id</param>
        /// <returns>True if generation done with success</returns>
        Task<bool> GeneratePdf(Uri serverUri, Guid interventionReportId);
    }
}
