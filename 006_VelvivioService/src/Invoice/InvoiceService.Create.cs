using System;
using System.IO;
using System.Threading.Tasks;
using Velvivio.Model.Invoice;
using Velvivio.Model.Invoice.Type;
using Velvivio.Model.Intervention;
using Velvivio.Model.User;
using Velvivio.Toolkit;

namespace Velvivio.Service.Invoice
{
    public partial class InvoiceService
    {
        /// <summary>
        /// Creates a classic invoice for the intervention, dated now in local time as reports are.
        /// On a conflict the id of the invoice the server already holds is returned. The lines
        /// are added by the callers.
        /// </summary>
        public async Task<IRight<Guid>> Create(IIntervention intervention, IUser connectedUSer)
        {
            var invoiceId = await InternalCreate(Guid.NewGuid(), intervention.Id, DateTime.Now, InvoiceTypeEnum.Classic).ConfigureAwait(false);
            if (!invoiceId.HasValue)
                return Either.Left<Guid>();

            return Either.Right<Guid>(invoiceId.Value);
        }

        public Task<IRight<Stream>> GetPdfContent(IInvoice invoice)
        {
            return DownloadPdf(invoice.Id);
        }
    }
}
