/*
 * Creates custom-field view models for an intervention. The four services injected once are
 * forwarded to each new InterventionCustomFieldViewModel, together with the field, its type, an
 * optional maximum length and whether its value may be updated. No state beyond those services is
 * kept, so repeated CreateViewModel calls are independent of each other.
 */
using Velvivio.Model.CustomField.FieldType;
using Velvivio.Model.Intervention;
using Velvivio.Model.Intervention.CustomField;
using Velvivio.Service.Intervention.CustomField;
using Velvivio.Toolkit.UserMessage;
using Velvivio.ViewModel.Intervention.Detail;
using Velvivio.ViewModel.Messaging.ActionInProgress;
using Velvivio.ViewModel.Messaging.Intervention.CustomField;

namespace Velvivio.ViewModel.Intervention.Factory
{
    public class InterventionCustomFieldViewModelFactory : IInterventionCustomFieldViewModelFactory
    {
        private readonly IInterventionCustomFieldService _customFieldService;
        private readonly IInterventionCustomFieldMessagingService _customFieldMessagingService;
        private readonly IActionInProgressMessagingService _actionInProgressMessagingService;
        private readonly IUserMessageManager _userMessageManager;

        public InterventionCustomFieldViewModelFactory(
            IInterventionCustomFieldService customFieldService,
            IInterventionCustomFieldMessagingService customFieldMessagingService,
            IActionInProgressMessagingService actionInProgressMessagingService,
            IUserMessageManager userMessageManager)
        {
            _customFieldService = customFieldService;
            _customFieldMessagingService = customFieldMessagingService;
            _actionInProgressMessagingService = actionInProgressMessagingService;
            _userMessageManager = userMessageManager;
        }

        /// <summary>
        /// maximumLength is nullable and passed through without checks, and canUpdateValue is
        /// decided by the caller. This method validates neither argument.
        /// </summary>
        public IInterventionCustomFieldViewModel CreateViewModel(IInterventionCustomField customField, CustomFieldTypeEnum fieldType, int? maximumLength, bool canUpdateValue)
        {
            return new InterventionCustomFieldViewModel(
                _customFieldService,
                _customFieldMessagingService,
                _actionInProgressMessagingService,
                _userMessageManager,
                customField,
                fieldType,
                maximumLength,
                canUpdateValue);
        }
    }
}
