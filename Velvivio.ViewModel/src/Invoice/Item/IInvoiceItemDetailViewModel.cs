/*
 * Invoice line detail editor. Unlike the report version, Initialize takes tax rates as a
 * dictionary keyed by float rate with string values, plus the intervention type. Load and Reset
 * share the same arguments.
 */
using System.Collections.Generic;
using Velvivio.Model.Intervention.Type;
using Velvivio.Model.Invoice.Item;
using Velvivio.Model.UserSummary;

namespace Velvivio.ViewModel.Invoice.Item
{
    public interface IInvoiceItemDetailViewModel
    {
        void Initialize(IDictionary<float, string> taxRates, IInterventionType interventionType);

        void Load(IInvoiceItem item, bool isNewItem, IUserSummary modifier, bool isMultiRepairmen);

        void Reset(IInvoiceItem item, bool isNewItem, IUserSummary modifier, bool isMultiRepairmen);
    }
}
