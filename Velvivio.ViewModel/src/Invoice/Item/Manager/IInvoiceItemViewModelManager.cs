/*
 * Groups one detail view model per invoice line type: labor price, part, travel package, comment,
 * service delivery and discount, which has no report counterpart. InitializeAllView passes the tax
 * rate dictionary and the intervention type, matching the detail Initialize. LoadView carries the
 * detail Load arguments, and ResetView also takes the line type.
 */
using System.Collections.Generic;
using Velvivio.Model.Intervention.Type;
using Velvivio.Model.Invoice.Item;
using Velvivio.Model.Invoice.ItemType;
using Velvivio.Model.UserSummary;

namespace Velvivio.ViewModel.Invoice.Item.Manager
{
    public interface IInvoiceItemViewModelManager
    {
        void LoadView(IInvoiceItem item, bool isNewItem, IUserSummary modifier, bool isMultiRepairmen);

        void ResetView(IInvoiceItem item, bool isNewItem, IUserSummary modifier, bool isMultiRepairmen, InvoiceItemTypeEnum invoiceItemType);

        void InitializeAllView(IDictionary<float, string> taxRates, IInterventionType interventionType);

        IInvoiceItemLaborPriceViewModel LaborPriceViewModel { get; }

        IInvoiceItemPartViewModel PartViewModel { get; }

        IInvoiceItemTravelPackageViewModel TravelPackageViewModel { get; }

        IInvoiceItemCommentViewModel CommentViewModel { get; }

        IInvoiceItemServiceDeliveryViewModel ServiceDeliveryViewModel { get; }

        IInvoiceItemDiscountViewModel DiscountViewModel { get; }
    }
}
