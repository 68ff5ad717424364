/*
 * Groups the five per-type line editors (labor price, part, travel package, comment, service
 * delivery) so the line screen can reach them through one object. InitializeAllView initializes
 * all five. LoadView picks the editor from the item's own type and fills it from the item, while
 * ResetView picks it from the type passed in. That type can differ from the item's current type
 * when the line type is switched. Both dispatch methods pass the same item, new-item flag,
 * modifier and multi-repairmen flag through unchanged.
 */
using System;
using Velvivio.Model.InterventionReport.Item;
using Velvivio.Model.InterventionReport.ItemType;
using Velvivio.Model.User;
using Velvivio.Model.UserSummary;

namespace Velvivio.ViewModel.InterventionReport.Item.Manager
{
    public class InterventionReportItemViewModelManager : IInterventionReportItemViewModelManager
    {
        /// <summary>
        /// The editors are injected and kept for the lifetime of the manager; the getters always
        /// return these same instances.
        /// </summary>
        public InterventionReportItemViewModelManager(IInterventionReportItemPartViewModel interventionReportItemPartViewModel,
            IInterventionReportItemCommentViewModel interventionReportItemCommentViewModel,
            IInterventionReportItemLaborPriceViewModel interventionReportItemLaborPriceViewModel,
            IInterventionReportItemTravelPackageViewModel interventionReportItemTravelPackageViewModel,
            IInterventionReportItemServiceDeliveryViewModel interventionReportItemServiceDeliveryViewModel)
        {
            PartViewModel = interventionReportItemPartViewModel;
            CommentViewModel = interventionReportItemCommentViewModel;
            LaborPriceViewModel = interventionReportItemLaborPriceViewModel;
            TravelPackageViewModel = interventionReportItemTravelPackageViewModel;
            ServiceDeliveryViewModel = interventionReportItemServiceDeliveryViewModel;
        }

        public IInterventionReportItemLaborPriceViewModel LaborPriceViewModel { get; }

        public IInterventionReportItemPartViewModel PartViewModel { get; }

        public IInterventionReportItemTravelPackageViewModel TravelPackageViewModel { get; }

        public IInterventionReportItemCommentViewModel CommentViewModel { get; }
        
        public IInterventionReportItemServiceDeliveryViewModel ServiceDeliveryViewModel { get; }

        /// <summary>
        /// Calls Initialize on each editor, whatever the line's type.
        /// </summary>
        public void InitializeAllView()
        {
            PartViewModel.Initialize();
            LaborPriceViewModel.Initialize();
            TravelPackageViewModel.Initialize();
            CommentViewModel.Initialize();
            ServiceDeliveryViewModel.Initialize();
        }

        public void LoadView(IInterventionReportItem item, bool isNewItem, IUserSummary modifier, bool isMultiRepairmen)
        {
            // Only the editor matching the stored type is loaded; a type outside these five cases
            // loads nothing and throws nothing.
            switch (item.Type.ItemType)
            {
                case InterventionReportItemTypeEnum.LaborPrice:
                    LaborPriceViewModel.Load(item, isNewItem, modifier, isMultiRepairmen);
                    break;
                case InterventionReportItemTypeEnum.Part:
                    PartViewModel.Load(item, isNewItem, modifier, isMultiRepairmen);
                    break;
                case InterventionReportItemTypeEnum.TravelPackage:
                    TravelPackageViewModel.Load(item, isNewItem, modifier, isMultiRepairmen);
                    break;
                case InterventionReportItemTypeEnum.Comment:
                    CommentViewModel.Load(item, isNewItem, modifier, isMultiRepairmen);
                    break;
                case InterventionReportItemTypeEnum.ServiceDelivery:
                    ServiceDeliveryViewModel.Load(item, isNewItem, modifier, isMultiRepairmen);
                    break;
            }
        }
        
        public void ResetView(IInterventionReportItem item, bool isNewItem, IUserSummary modifier, bool isMultiRepairmen, InterventionReportItemTypeEnum interventionReportItemTypeEnum)
        {
            // Dispatches on the requested type, not on item.Type.ItemType, so the new type's
            // editor is reset against the existing item; an unmatched value does nothing.
            switch (interventionReportItemTypeEnum)
            {
                case InterventionReportItemTypeEnum.LaborPrice:
                    LaborPriceViewModel.Reset(item, isNewItem, modifier, isMultiRepairmen);
                    break;
                case InterventionReportItemTypeEnum.TravelPackage:
                    TravelPackageViewModel.Reset(item, isNewItem, modifier, isMultiRepairmen);
                    break;
                case InterventionReportItemTypeEnum.Part:
                    PartViewModel.Reset(item, isNewItem, modifier, isMultiRepairmen);
                    break;
                case InterventionReportItemTypeEnum.Comment:
                    CommentViewModel.Reset(item, isNewItem, modifier, isMultiRepairmen);
                    break;
                case InterventionReportItemTypeEnum.ServiceDelivery:
                    ServiceDeliveryViewModel.Reset(item, isNewItem, modifier, isMultiRepairmen);
                    break;
            }
        }
    }
}
