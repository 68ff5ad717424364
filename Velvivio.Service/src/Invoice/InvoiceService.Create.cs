using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Velvivio.Model.Appointment.Status;
using Velvivio.Model.Invoice;
using Velvivio.Model.Invoice.Type;
using Velvivio.Model.Intervention;
using Velvivio.Model.User;
using Velvivio.Model.UserSummary;
using Velvivio.Toolkit;

namespace Velvivio.Service.Invoice
{
    public partial class InvoiceService
    {
        /// <summary>
        /// Creates a classic invoice for the intervention, dated now in local time as reports are.
        /// On a conflict the id of the invoice the server already holds is returned. As for
        /// reports, the default travel and labour lines follow, per repairman of the ended
        /// appointments.
        /// </summary>
        public async Task<IRight<Guid>> Create(IIntervention intervention, IUser connectedUSer)
        {
            var invoiceId = await InternalCreate(Guid.NewGuid(), intervention.Id, DateTime.Now, InvoiceTypeEnum.Classic).ConfigureAwait(false);
            if (!invoiceId.HasValue)
                return Either.Left<Guid>();

            var technicians = await _userService.GetTechnicians().ConfigureAwait(false);
            var appointmentsByRepairmen = intervention.Appointments.Where(a => a.Status == AppointmentStatusEnum.Ended && a.RepairmanId.HasValue)
                .GroupBy(a => a.RepairmanId.Value)
                .ToList();
            var interventionTypes = await _interventionTypeService.Get().ConfigureAwait(false);
            var interventionType = interventionTypes.FirstOrDefault(x => x.Name == intervention.Type.Name);
            var creator = connectedUSer == null ? null : new UserSummary(connectedUSer);

            if (await _invoiceItemService.AddDefaultTravelPackageItems(invoiceId.Value, technicians, appointmentsByRepairmen, intervention, interventionType, creator).ConfigureAwait(false)
                && await _invoiceItemService.AddDefaultLaborPriceItems(invoiceId.Value, technicians, appointmentsByRepairmen, intervention, interventionType, creator).ConfigureAwait(false))
                return Either.Right<Guid>(invoiceId.Value);

            return Either.Left<Guid>();
        }

        public Task<IRight<Stream>> GetPdfContent(IInvoice invoice)
        {
            return DownloadPdf(invoice.Id);
        }
    }
}
