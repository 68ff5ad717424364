/*
 * Builds attachment view models for intervention reports. The constructor receives eight services
 * once, and each call to CreateViewModel passes those same instances to a new
 * InterventionReportAttachmentViewModel, together with the attachment info the caller gives. The
 * factory keeps no other state, so view models created by one factory differ only in the
 * attachment they wrap. Callers never need to reach the services themselves.
 */
using Velvivio.Model.InterventionReport.Attachment;
using Velvivio.Service;
using Velvivio.Service.InterventionReport;
using Velvivio.Service.InterventionReport.Attachment;
using Velvivio.Toolkit.UserMessage;
using Velvivio.ViewModel.InterventionReport.Attachment;
using Velvivio.ViewModel.Messaging.ActionInProgress;
using Velvivio.ViewModel.Messaging.Attachment;
using Velvivio.ViewModel.Messaging.InterventionReport.Attachment;
using Velvivio.ViewModel.Navigation;

namespace Velvivio.ViewModel.InterventionReport.Factory
{
    public class InterventionReportAttachmentViewModelFactory : IInterventionReportAttachmentViewModelFactory
    {
        /// <summary>
        /// Held only to be forwarded; the factory itself calls none of these services.
        /// </summary>
        private readonly ILauncherService _launcherService;
        private readonly IInterventionReportService _interventionReportService;
        private readonly IInterventionReportAttachmentService _attachmentService;
        private readonly IInterventionReportAttachmentMessagingService _interventionReportAttachmentMessagingService;
        private readonly IAttachmentMessagingService _attachmentMessagingService;
        private readonly IActionInProgressMessagingService _actionInProgressMessagingService;
        private readonly IUserMessageManager _userMessageManager;
        private readonly INavigationManager _navigationManager;

        /// <summary>
        /// Stores each dependency as given; no argument is checked here, so whatever is passed,
        /// null included, is handed on to every view model this factory creates.
        /// </summary>
        public InterventionReportAttachmentViewModelFactory(ILauncherService launcherService,
            IInterventionReportService interventionReportService,
            IInterventionReportAttachmentService attachmentService,
            IInterventionReportAttachmentMessagingService interventionReportAttachmentMessagingService,
            IAttachmentMessagingService attachmentMessagingService,
            IActionInProgressMessagingService actionInProgressMessagingService,
            IUserMessageManager userMessageManager,
            INavigationManager navigationManager)
        {
            _launcherService = launcherService;
            _interventionReportService = interventionReportService;
            _attachmentService = attachmentService;
            _interventionReportAttachmentMessagingService = interventionReportAttachmentMessagingService;
            _attachmentMessagingService = attachmentMessagingService;
            _actionInProgressMessagingService = actionInProgressMessagingService;
            _userMessageManager = userMessageManager;
            _navigationManager = navigationManager;
        }

        /// <summary>
        /// Returns a new instance on each call, even for the same attachment; the argument order
        /// must match the InterventionReportAttachmentViewModel constructor, with the attachment
        /// last.
        /// </summary>
        public IInterventionReportAttachmentViewModel CreateViewModel(IInterventionReportAttachmentInfo attachment)
        {
            return new InterventionReportAttachmentViewModel(_launcherService, _interventionReportService, _attachmentService, _interventionReportAttachmentMessagingService, _attachmentMessagingService, _actionInProgressMessagingService, _userMessageManager, _navigationManager, attachment);
        }
    }
}
