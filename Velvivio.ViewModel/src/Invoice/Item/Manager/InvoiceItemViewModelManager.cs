/*
 * Groups six per-type invoice line editors (part, comment, labor price, travel package, service
 * delivery and discount) and routes calls to them. InitializeAllView gives all six the same
 * tax-rate labels and intervention type. LoadView picks the editor from the line's stored type to
 * show saved values, while ResetView picks it from a requested type, which can differ from the
 * line's current one when the user switches types. Type values not handled by the switches are
 * ignored.
 */
using System.Collections.Generic;
using Velvivio.Model.Intervention.Type;
using Velvivio.Model.Invoice.Item;
using Velvivio.Model.Invoice.ItemType;
using Velvivio.Model.UserSummary;

namespace Velvivio.ViewModel.Invoice.Item.Manager
{
    /// <seealso cref="IInvoiceItemViewModelManager"/>
    public class InvoiceItemViewModelManager : IInvoiceItemViewModelManager
    {
        /// <summary>Initializes a new instance of the <see cref="InvoiceItemViewModelManager"/> class.</summary>
        /// <param name="invoiceItemPartViewModel">The InvoiceItem part viewmodel.</param>
        /// <param name="invoiceItemCommentViewModel">The InvoiceItem comment viewmodel.</param>
        /// <param name="invoiceItemLaborPriceViewModel">The InvoiceItem labor price viewmodel.</param>
        /// <param name="invoiceItemTravelPackageViewModel">The InvoiceItem travel package viewmodel.</param>
        /// <param name="invoiceItemServiceDeliveryViewModel">The InvoiceItem service delivery viewmodel.</param>
        /// <param name="invoiceItemDiscountViewModel">The InvoiceItem discount viewmodel.</param>
        public InvoiceItemViewModelManager(IInvoiceItemPartViewModel invoiceItemPartViewModel, IInvoiceItemCommentViewModel invoiceItemCommentViewModel, IInvoiceItemLaborPriceViewModel invoiceItemLaborPriceViewModel, IInvoiceItemTravelPackageViewModel invoiceItemTravelPackageViewModel, IInvoiceItemServiceDeliveryViewModel invoiceItemServiceDeliveryViewModel, IInvoiceItemDiscountViewModel invoiceItemDiscountViewModel)
        {
            // Each editor is injected once and kept for the manager's lifetime; Load and Reset
            // reuse these same instances.
            PartViewModel = invoiceItemPartViewModel;
            CommentViewModel = invoiceItemCommentViewModel;
            LaborPriceViewModel = invoiceItemLaborPriceViewModel;
            TravelPackageViewModel = invoiceItemTravelPackageViewModel;
            ServiceDeliveryViewModel = invoiceItemServiceDeliveryViewModel;
            DiscountViewModel = invoiceItemDiscountViewModel;
        }

        #region Properties

        /// <inheritdoc />
        public IInvoiceItemLaborPriceViewModel LaborPriceViewModel { get; }


        /// <inheritdoc />
        public IInvoiceItemPartViewModel PartViewModel { get; }


        /// <inheritdoc />
        public IInvoiceItemTravelPackageViewModel TravelPackageViewModel { get; }


        /// <inheritdoc />
        public IInvoiceItemCommentViewModel CommentViewModel { get; }


        /// <inheritdoc />
        public IInvoiceItemServiceDeliveryViewModel ServiceDeliveryViewModel { get; }


        /// <inheritdoc />
        public IInvoiceItemDiscountViewModel DiscountViewModel { get; }

        #endregion

        #region Interface Methods

        /// <inheritdoc />
        public void InitializeAllView(IDictionary<float, string> taxRates, IInterventionType interventionType)
        {
            // All six editors receive the same dictionary instance and intervention type.
            PartViewModel.Initialize(taxRates,interventionType);
            LaborPriceViewModel.Initialize(taxRates, interventionType);
            TravelPackageViewModel.Initialize(taxRates, interventionType);
            CommentViewModel.Initialize(taxRates, interventionType);
            ServiceDeliveryViewModel.Initialize(taxRates, interventionType);
            DiscountViewModel.Initialize(taxRates, interventionType);
        }

        /// <inheritdoc />
        public void LoadView(IInvoiceItem item, bool isNewItem, IUserSummary modifier, bool isMultiRepairmen)
        {
            // Dispatches on the type stored on the item, so an existing line opens in the editor
            // matching its saved type, and only that editor is loaded.
            switch (item.Type.ItemType)
            {
                case InvoiceItemTypeEnum.LaborPrice:
                    LaborPriceViewModel.Load(item, isNewItem, modifier, isMultiRepairmen);
                    break;
                case InvoiceItemTypeEnum.Part:
                    PartViewModel.Load(item, isNewItem, modifier, isMultiRepairmen);
                    break;
                case InvoiceItemTypeEnum.TravelPackage:
                    TravelPackageViewModel.Load(item, isNewItem, modifier, isMultiRepairmen);
                    break;
                case InvoiceItemTypeEnum.Comment:
                    CommentViewModel.Load(item, isNewItem, modifier, isMultiRepairmen);
                    break;
                case InvoiceItemTypeEnum.ServiceDelivery:
                    ServiceDeliveryViewModel.Load(item, isNewItem, modifier, isMultiRepairmen);
                    break;
                case InvoiceItemTypeEnum.Discount:
                    DiscountViewModel.Load(item, isNewItem, modifier, isMultiRepairmen);
                    break;
                // A type not listed above leaves every editor untouched and raises no error.
                default:
                    break;
            }
        }


        /// <inheritdoc />
        public void ResetView(IInvoiceItem item, bool isNewItem, IUserSummary modifier, bool isMultiRepairmen, InvoiceItemTypeEnum invoiceItemType)
        {
            // Dispatches on the requested type rather than item.Type, because the item may still
            // carry its previous type; TravelPackageViewModel.Validate, for example, overwrites
            // the item's type only when saving.
            switch (invoiceItemType)
            {
                case InvoiceItemTypeEnum.LaborPrice:
                    LaborPriceViewModel.Reset(item, isNewItem, modifier, isMultiRepairmen);
                    break;
                case InvoiceItemTypeEnum.TravelPackage:
                    TravelPackageViewModel.Reset(item, isNewItem, modifier, isMultiRepairmen);
                    break;
                case InvoiceItemTypeEnum.Part:
                    PartViewModel.Reset(item, isNewItem, modifier, isMultiRepairmen);
                    break;
                case InvoiceItemTypeEnum.Comment:
                    CommentViewModel.Reset(item, isNewItem, modifier, isMultiRepairmen);
                    break;
                case InvoiceItemTypeEnum.ServiceDelivery:
                    ServiceDeliveryViewModel.Reset(item, isNewItem, modifier, isMultiRepairmen);
                    break;
                case InvoiceItemTypeEnum.Discount:
                    DiscountViewModel.Reset(item, isNewItem, modifier, isMultiRepairmen);
                    break;
                default:
                    break;
            }
        }
        #endregion
    }
}
