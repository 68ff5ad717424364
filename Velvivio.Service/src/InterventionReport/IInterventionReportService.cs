/*
 * Declares the operations for intervention reports: reading a report, checking whether it can be
 * validated, creating one from an intervention, turning it into an invoice, validating it by
 * company or client, and producing or downloading its PDF. Reads return an either value whose left
 * side is an error message and whose right side is the result. Creation and transfer return the
 * new identifier, or an empty failure.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Velvivio.Model.Intervention;
using Velvivio.Model.InterventionReport;
using Velvivio.Model.InterventionReport.Item;
using Velvivio.Model.User;
using Velvivio.Toolkit;

namespace Velvivio.Service.InterventionReport
{
    public interface IInterventionReportService
    {
        Task<IEither<string, IInterventionReport>> Get(Guid interventionReportId);
        Task<IEither<string, bool>> GetValidateAvailable(Guid interventionReportId);
        /// <summary>
        /// When fromCache is true, only locally stored reports are searched. Otherwise the report
        /// is fetched from the server.
        /// </summary>
        Task<IEither<string, IInterventionReport>> GetByInterventionId(Guid interventionId, bool fromCache);

        Task<IRight<Stream>> DownloadPdf(Guid interventionReportId);
        Task<IRight<Guid>> Create(IIntervention intervention, IUser connectedUser);
        Task<IRight<Guid>> TransferToInvoice(IInterventionReport interventionReport, IUser user);

        /// <summary>
        /// Both validation methods return the server's answer.
        /// </summary>
        Task<bool> ValidateByCompany(IInterventionReport interventionReport, IList<IInterventionReportItem> items, DateTime validateAt, Guid userId, bool ignoreMultiRepairmenPrerequisites, bool onlineOnly);
        Task<bool> ValidateByClient(IInterventionReport interventionReport, IList<IInterventionReportItem> items, DateTime validateAt, Stream signature, string signedBy, bool ignoreMultiRepairmenPrerequisites, bool onlineOnly);
        Task<bool> GeneratePdf(Guid interventionReportId);
    }
}
