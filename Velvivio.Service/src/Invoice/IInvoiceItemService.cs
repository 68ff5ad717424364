/*
 * Invoice line items: read all for an invoice or one by id, then create, update, reorder, validate
 * and delete. Three further methods add default labor price, travel package and service delivery
 * items to an invoice.
 */
using System;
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
  public interface IInvoiceItemService
  {
    Task<IList<IInvoiceItem>> Get(Guid invoiceId);

    Task<IEither<string, IInvoiceItem>> GetItem(Guid invoiceItemId);

    Task<bool> New(IInvoiceItem item);

    Task<bool> Update(IInvoiceItem item);

    Task<bool> Reorder(Guid invoiceId, IList<IInvoiceItem> items);

    /// <summary>
    /// Validation takes the invoice id, its items and an IValidatorSummary, and answers with a
    /// bool.
    /// </summary>
    Task<bool> Validate(Guid invoiceId, IList<IInvoiceItem> items, Model.Validator.IValidatorSummary validator);

    Task<bool> Delete(IInvoiceItem item);

    /// <summary>
    /// The labor and travel defaults take the users list and appointments grouped by a Guid key.
    /// The service delivery default takes a validator summary instead.
    /// </summary>
    Task<bool> AddDefaultLaborPriceItems(Guid invoiceId, IList<IUser> users, IEnumerable<System.Linq.IGrouping<Guid, Model.Appointment.IAppointment>> appointmentsByRepairmen, IIntervention intervention, Model.Intervention.Type.IInterventionType interventionType, Model.UserSummary.IUserSummary currentUser);

    Task<bool> AddDefaultTravelPackageItems(Guid invoiceId, IList<IUser> users, IEnumerable<System.Linq.IGrouping<Guid, Model.Appointment.IAppointment>> appointmentsByRepairmen, IIntervention intervention, Model.Intervention.Type.IInterventionType interventionType, Model.UserSummary.IUserSummary currentUser);

    Task<bool> AddDefaultServiceDeliveryItem(Guid invoiceId, IIntervention intervention, Model.Intervention.Type.IInterventionType interventionType, Model.UserSummary.IUserSummary currentUser, Model.Validator.IValidatorSummary validator);
  }
}
