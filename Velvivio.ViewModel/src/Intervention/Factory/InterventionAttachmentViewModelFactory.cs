/*
 * Builds the view model for one intervention attachment. The seven services come in once through
 * the constructor and are passed unchanged to every new InterventionAttachmentViewModel, together
 * with the user, intervention and attachment given to each call. The factory keeps no
 * per-attachment state, so one instance can serve any number of CreateViewModel calls, and each
 * call returns a new view model that shares the same service instances.
 */
using Velvivio.Model.Intervention;
using Velvivio.Model.Intervention.Attachment;
using Velvivio.Model.Intervention.Raw;
using Velvivio.Model.User;
using Velvivio.Resource;
using Velvivio.Service;
using Velvivio.Service.Intervention.Attachment;
using Velvivio.Toolkit.UserMessage;
using Velvivio.ViewModel.Intervention.Detail;
using Velvivio.ViewModel.Messaging.ActionInProgress;
using Velvivio.ViewModel.Messaging.Attachment;
using Velvivio.ViewModel.Messaging.Intervention.Attachment;
using Velvivio.ViewModel.Navigation;

namespace Velvivio.ViewModel.Intervention.Factory
{
    public class InterventionAttachmentViewModelFactory : IInterventionAttachmentViewModelFactory
    {
        private readonly ILauncherService _launcherService;
        private readonly IInterventionAttachmentService _attachmentService;
        private readonly IInterventionAttachmentMessagingService _interventionAttachmentMessagingService;
        private readonly IAttachmentMessagingService _attachmentMessagingService;
        private readonly IActionInProgressMessagingService _actionInProgressMessagingService;
        private readonly IUserMessageManager _userMessageManager;
        private readonly INavigationManager _navigationManager;

        /// <summary>
        /// Arguments are stored without null checks, so a null service is passed on as it is to
        /// every view model this factory creates.
        /// </summary>
        public InterventionAttachmentViewModelFactory(
            ILauncherService launcherService,
            IInterventionAttachmentService attachmentService,
            IInterventionAttachmentMessagingService interventionAttachmentMessagingService,
            IAttachmentMessagingService attachmentMessagingService,
            IActionInProgressMessagingService actionInProgressMessagingService,
            IUserMessageManager userMessageManager,
            INavigationManager navigationManager)
        {
            _launcherService = launcherService;
            _attachmentService = attachmentService;
            _interventionAttachmentMessagingService = interventionAttachmentMessagingService;
            _attachmentMessagingService = attachmentMessagingService;
            _actionInProgressMessagingService = actionInProgressMessagingService;
            _userMessageManager = userMessageManager;
            _navigationManager = navigationManager;
        }

        /// <summary>
        /// The three call arguments follow the shared services in the order the view model
        /// constructor takes them. Only these three differ between view models built by the same
        /// factory.
        /// </summary>
        public IInterventionAttachmentViewModel CreateViewModel(IUser connectedUser, IIntervention intervention, IInterventionAttachmentInfo attachment)
        {
            return new InterventionAttachmentViewModel(
                _launcherService,
                _attachmentService,
                _interventionAttachmentMessagingService,
                _attachmentMessagingService,
                _actionInProgressMessagingService,
                _userMessageManager,
                _navigationManager,
                connectedUser,
                intervention,
                attachment);
        }
    }
}
