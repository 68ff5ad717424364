/*
 * Builds attachment view models: each CreateViewModel call passes the attachment info together
 * with the four services injected into the factory. Callers therefore supply only the attachment.
 */
using Velvivio.Model.Customer.Equipment;
using Velvivio.Service;
using Velvivio.Service.Customer.Equipment;
using Velvivio.Toolkit.UserMessage;
using Velvivio.ViewModel.Customer.Equipment;
using Velvivio.ViewModel.Messaging.Customer.Equipment;

namespace Velvivio.ViewModel.Customer.Factory
{
    public class CustomerEquipmentAttachmentViewModelFactory : ICustomerEquipmentAttachmentViewModelFactory
    {
        #region Fields

        private readonly ICustomerEquipmentAttachmentService _equipmentAttachmentService;
        private readonly ICustomerEquipmentAttachmentMessagingService _equipmentAttachmentMessagingService;
        private readonly IUserMessageManager _userMessageManager;
        private readonly ILauncherService _launcherService;

        #endregion

        #region Constructor

        public CustomerEquipmentAttachmentViewModelFactory(ICustomerEquipmentAttachmentService equipmentAttachmentService, ICustomerEquipmentAttachmentMessagingService equipmentAttachmentMessagingService, IUserMessageManager userMessageManager, ILauncherService launcherService)
        {
            _equipmentAttachmentService = equipmentAttachmentService;
            _equipmentAttachmentMessagingService = equipmentAttachmentMessagingService;
            _userMessageManager = userMessageManager;
            _launcherService = launcherService;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Nothing is cached, so two calls with the same attachment give two separate view models
        /// that share the same service instances.
        /// </summary>
        public ICustomerEquipmentAttachmentViewModel CreateViewModel(ICustomerEquipmentAttachmentInfo attachment)
        {
            // The constructor argument order here differs from this factory's own: the launcher
            // service comes first and the attachment last.
            return new CustomerEquipmentAttachmentViewModel(_launcherService, _equipmentAttachmentService, _equipmentAttachmentMessagingService, _userMessageManager, attachment);
        }

        #endregion
    }
}
