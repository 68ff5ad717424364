/*
 * Builds an InterventionEquipmentViewModel for one equipment entry of an intervention. The factory
 * receives its services once, then each CreateViewModel call looks up the equipment's mark, type,
 * category and energy records by their ids. It passes those records to the view model together
 * with the caller's user and intervention and the shared intervention, messaging and navigation
 * services. The four lookups run one after another, each awaited through RunOnThread before the
 * next starts. If any lookup throws, no view model is created.
 */
using System.Threading.Tasks;
using Velvivio.ViewModel.Intervention.Detail;
using Velvivio.Toolkit.UserMessage;
using Velvivio.Model.Intervention;
using Velvivio.Model.Intervention.Equipment;
using Velvivio.Model.Customer.Equipment;
using Velvivio.Toolkit.Extensions;
using Velvivio.Model.User;
using Velvivio.Service.Intervention.Equipment;
using Velvivio.ViewModel.Messaging.Intervention.Equipment;
using Velvivio.ViewModel.Messaging.ActionInProgress;
using Velvivio.ViewModel.Navigation;
using Velvivio.Service.Customer.Equipment;

namespace Velvivio.ViewModel.Intervention.Factory
{
	public class InterventionEquipmentViewModelFactory : IInterventionEquipmentViewModelFactory
    {
        /// <summary>
        /// The four customer equipment services are used only for lookups here; the remaining
        /// services are handed on to each view model that is built.
        /// </summary>
        private readonly ICustomerEquipmentMarkService _equipmentMarkService;
        private readonly ICustomerEquipmentTypeService _equipmentTypeService;
        private readonly ICustomerEquipmentEnergyService _equipmentEnergyService;
        private readonly ICustomerEquipmentCategoryService _equipmentCategoryService;
        private readonly IInterventionEquipmentService _equipmentService;
        private readonly IInterventionEquipmentMessagingService _equipmentMessagingService;
        private readonly IActionInProgressMessagingService _actionInProgressMessagingService;
        private readonly IUserMessageManager _userMessageManager;
        private readonly INavigationManager _navigationManager;


        public InterventionEquipmentViewModelFactory(ICustomerEquipmentMarkService equipmentMarkService, ICustomerEquipmentTypeService equipmentTypeService, ICustomerEquipmentEnergyService equipmentEnergyService, ICustomerEquipmentCategoryService equipmentCategoryService, IInterventionEquipmentService equipmentService, IInterventionEquipmentMessagingService equipmentMessagingService, IActionInProgressMessagingService actionInProgressMessagingService, IUserMessageManager userMessageManager, INavigationManager navigationManager)
        {
            _equipmentMarkService = equipmentMarkService;
            _equipmentTypeService = equipmentTypeService;
            _equipmentEnergyService = equipmentEnergyService;
            _equipmentCategoryService = equipmentCategoryService;
            _equipmentService = equipmentService;
            _equipmentMessagingService = equipmentMessagingService;
            _actionInProgressMessagingService = actionInProgressMessagingService;
            _userMessageManager = userMessageManager;
            _navigationManager = navigationManager;
        }

        public async Task<IInterventionEquipmentViewModel> CreateViewModel(IUser connectedUser, IIntervention intervention, IInterventionEquipmentInfo interventionEquipment)
        {
            // Every id comes from interventionEquipment.Equipment, so both must be set before this
            // method is called.
            ICustomerEquipmentMarkInfo mark = await _equipmentMarkService.Get(interventionEquipment.Equipment.MarkId).RunOnThread();
            ICustomerEquipmentTypeInfo type = await _equipmentTypeService.Get(interventionEquipment.Equipment.TypeId).RunOnThread();
            ICustomerEquipmentCategoryInfo category = await _equipmentCategoryService.Get(interventionEquipment.Equipment.CategoryId).RunOnThread();
            ICustomerEquipmentEnergyInfo energy = await _equipmentEnergyService.Get(interventionEquipment.Equipment.EnergyId).RunOnThread();
            // The same service instances are shared by every view model this factory creates.
            return new InterventionEquipmentViewModel(connectedUser, intervention, interventionEquipment, mark, type, category, energy, _equipmentService, _equipmentMessagingService, _actionInProgressMessagingService, _userMessageManager, _navigationManager);
        }
    }
}
