/*
 * Intervention report operations: look up by report id or intervention id, generate and download
 * the PDF, create a report from an intervention, transfer it to an invoice, and validate it by
 * company or by client. Lookups return an IEither of a string or the report.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Threading.Tasks;
using Velvivio.Model.Intervention;
using Velvivio.Model.InterventionReport;
using Velvivio.Model.InterventionReport.Item;
using Velvivio.Model.User;
using Velvivio.Toolkit;

namespace Velvivio.Service.InterventionReport {
  public interface IInterventionReportService {
    Task<IEither<string, IInterventionReport>> Get(Guid interventionReportId);

    Task<IEither<string, IInterventionReport>> GetByInterventionId(Guid interventionId, bool fromCache);

    Task<IEither<string, bool>> GetValidateAvailable(Guid interventionReportId);

    Task<IRight<Stream>> DownloadPdf(Guid interventionReportId);

    Task<IRight<Guid>> Create(IIntervention intervention, IUser connectedUser);

    Task<IRight<Guid>> TransferToInvoice(IInterventionReport interventionReport, IUser user);

    Task<bool> ValidateByCompany(IInterventionReport interventionReport, IList<IInterventionReportItem> items, DateTime validateAt, Guid userId, bool ignoreMultiRepairmenPrerequisites, bool onlineOnly);

    /// <summary>
    /// The client variant takes a signature stream and the signer's name where the company variant
    /// takes a user id. Both also take the items, a timestamp and two flags.
    /// </summary>
    Task<bool> ValidateByClient(IInterventionReport interventionReport, IList<IInterventionReportItem> items, DateTime validateAt, Stream signature, string signedBy, bool ignoreMultiRepairmenPrerequisites, bool onlineOnly);

    Task<bool> GeneratePdf(Guid interventionReportId);
  }
}
