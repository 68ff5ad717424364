/*
 * Edits one invoice line. Beyond the arguments of the report-line view, it also takes the allowed
 * tax rates and the intervention type.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Velvivio.Model.Intervention.Type;
using Velvivio.Model.Invoice.ItemType;

namespace Velvivio.Model.View
{
    public interface IInvoiceItemView : IView
    {
        Task Initialize(Guid invoiceId, 
                        Guid invoiceItemId, 
                        InvoiceItemTypeEnum type, 
                        IList<float> taxRates,
                        IInterventionType interventionType,
                        bool isMultiRepairmen);
    }
}
