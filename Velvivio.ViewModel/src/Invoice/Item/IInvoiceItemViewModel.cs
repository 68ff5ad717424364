/*
 * Loads one invoice line by invoice id and line id, with its type, the tax rates as a plain float
 * list rather than a dictionary, the intervention type and a multi-repairmen flag.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Velvivio.Model.Intervention.Type;
using Velvivio.Model.Invoice.ItemType;

namespace Velvivio.ViewModel.Invoice.Item
{
    public interface IInvoiceItemViewModel
    {
        Task Load(Guid invoiceId, Guid invoiceItemId, InvoiceItemTypeEnum type, IList<float> taxRates, IInterventionType interventionType, bool isMultiRepairmen);
    }
}
