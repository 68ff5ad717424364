/*
 * Builds equipment detail view models by looking up an equipment record's mark, type, category and
 * energy through their own services. It then hands those results, the record itself and four more
 * services to a new view model. The eight services are injected once and shared by every view
 * model the factory creates. The factory keeps no other state between calls.
 */
using System.Threading.Tasks;
using Velvivio.Model.Customer.Equipment;
using Velvivio.Service.Customer.Equipment;
using Velvivio.ViewModel.Customer.Equipment;
using Velvivio.ViewModel.Messaging.Customer.Equipment;
using Velvivio.Toolkit.UserMessage;
using Velvivio.ViewModel.Navigation;
using Velvivio.Toolkit.Extensions;

namespace Velvivio.ViewModel.Customer.Factory
{
    public class CustomerEquipmentInfoViewModelFactory : ICustomerEquipmentInfoViewModelFactory
    {
        private readonly ICustomerEquipmentService _equipmentService;
        /// <summary>
        /// The mark, type, energy and category services are used only by the lookups in
        /// CreateViewModel; the other four fields are forwarded to every new view model.
        /// </summary>
        private readonly ICustomerEquipmentMarkService _equipmentMarkService;
        private readonly ICustomerEquipmentTypeService _equipmentTypeService;
        private readonly ICustomerEquipmentEnergyService _equipmentEnergyService;
        private readonly ICustomerEquipmentCategoryService _equipmentCategoryService;
        private readonly ICustomerEquipmentMessagingService _equipmentMessagingService;
        private readonly IUserMessageManager _userMessageManager;
        private readonly INavigationManager _navigationManager;

        public CustomerEquipmentInfoViewModelFactory(ICustomerEquipmentService equipmentService,
                                                     ICustomerEquipmentMarkService equipmentMarkService,
                                                     ICustomerEquipmentTypeService equipmentTypeService,
                                                     ICustomerEquipmentEnergyService equipmentEnergyService,
                                                     ICustomerEquipmentCategoryService equipmentCategoryService,
                                                     ICustomerEquipmentMessagingService equipmentMessagingService,
                                                     IUserMessageManager userMessageManager,
                                                     INavigationManager navigationManager)
        {
            _equipmentService = equipmentService;
            _equipmentMarkService = equipmentMarkService;
            _equipmentTypeService = equipmentTypeService;
            _equipmentEnergyService = equipmentEnergyService;
            _equipmentCategoryService = equipmentCategoryService;
            _equipmentMessagingService = equipmentMessagingService;
            _userMessageManager = userMessageManager;
            _navigationManager = navigationManager;
        }

        /// <summary>
        /// The four lookups run one after another, each awaited before the next starts, keyed by
        /// the record's MarkId, TypeId, CategoryId and EnergyId. If an awaited lookup faults, its
        /// exception propagates and no view model is built.
        /// </summary>
        public async Task<ICustomerEquipmentInfoViewModel> CreateViewModel(ICustomerEquipmentInfo equipmentInfo)
        {
            ICustomerEquipmentMarkInfo mark = await _equipmentMarkService.Get(equipmentInfo.MarkId).RunOnThread();
            ICustomerEquipmentTypeInfo type = await _equipmentTypeService.Get(equipmentInfo.TypeId).RunOnThread();
            ICustomerEquipmentCategoryInfo category = await _equipmentCategoryService.Get(equipmentInfo.CategoryId).RunOnThread();
            ICustomerEquipmentEnergyInfo energy = await _equipmentEnergyService.Get(equipmentInfo.EnergyId).RunOnThread();

            // The view model receives both the raw record and its resolved mark, type, category
            // and energy, so it has the ids as well as the looked-up details. The equipment,
            // messaging, user-message and navigation services are passed through unchanged.
            return new CustomerEquipmentInfoViewModel(equipmentInfo, mark, type, category, energy,
                                                      _equipmentService, _equipmentMessagingService,
                                                      _userMessageManager, _navigationManager);
        }
    }
}
