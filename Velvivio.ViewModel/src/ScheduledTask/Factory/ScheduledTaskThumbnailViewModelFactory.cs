/*
 * Maps a scheduled task to the thumbnail view model for its kind. The factory holds twelve
 * services, received once through its constructor, for one purpose: handing them to every
 * InterventionThumbnailViewModel it creates. CreateViewModel picks the view model by the runtime
 * type of the task. Interventions receive all of the stored services plus the task. Events receive
 * only the task. Any other task type, or a null task, yields null, so callers must handle a
 * missing view model.
 */
using Velvivio.Model.Event;
using Velvivio.Model.Intervention;
using Velvivio.Model.ScheduledTask;
using Velvivio.Service.Call;
using Velvivio.Service.Intervention.Attachment;
using Velvivio.Service.Intervention.CustomField;
using Velvivio.Service.Intervention.Equipment;
using Velvivio.Service.InterventionReport;
using Velvivio.Service.Invoice;
using Velvivio.Service.Map;
using Velvivio.Service.User;
using Velvivio.ViewModel.Event;
using Velvivio.ViewModel.Intervention;
using Velvivio.ViewModel.Messaging.ActionInProgress;
using Velvivio.ViewModel.Messaging.Invoice;
using Velvivio.ViewModel.Navigation;
using Velvivio.ViewModel.ScheduledTask.Factory;
using Velvivio.Toolkit.UserMessage;

namespace Velvivio.ViewModel.ScheduledTask.Factory
{
    public class ScheduledTaskThumbnailViewModelFactory : IScheduledTaskThumbnailViewModelFactory
    {
        /// <summary>
        /// None of these services is called here; each is held only to be forwarded unchanged into
        /// the intervention view models.
        /// </summary>
        private readonly INavigationMapService _navigationMapService;
        private readonly ICallService _callService;
        private readonly IUserService _userService;
        private readonly IUserMessageManager _userMessageManager;
        private readonly INavigationManager _navigationManager;
        private readonly IInvoiceService _invoiceService;
        private readonly IInterventionReportService _interventionReportService;
        private readonly IActionInProgressMessagingService _actionInProgressMessagingService;
        private readonly IInvoicePaymentMessagingService _invoicePaymentMessagingService;
        private readonly IInterventionEquipmentService _equipmentService;
        private readonly IInterventionAttachmentService _attachmentService;
        private readonly IInterventionCustomFieldService _customFieldService;

        /// <summary>
        /// Stores the injected services as given; no argument is checked for null.
        /// </summary>
        public ScheduledTaskThumbnailViewModelFactory(INavigationMapService navigationMapService, ICallService callService, IUserService userService, IUserMessageManager userMessageManager, INavigationManager navigationManager, IInvoiceService invoiceService, IInterventionReportService interventionReportService, IActionInProgressMessagingService actionInProgressMessagingService, IInvoicePaymentMessagingService invoicePaymentMessagingService, IInterventionEquipmentService equipmentService, IInterventionAttachmentService attachmentService, IInterventionCustomFieldService customFieldService)
        {
            _navigationMapService = navigationMapService;
            _callService = callService;
            _userService = userService;
            _userMessageManager = userMessageManager;
            _navigationManager = navigationManager;
            _invoiceService = invoiceService;
            _interventionReportService = interventionReportService;
            _actionInProgressMessagingService = actionInProgressMessagingService;
            _invoicePaymentMessagingService = invoicePaymentMessagingService;
            _equipmentService = equipmentService;
            _attachmentService = attachmentService;
            _customFieldService = customFieldService;
        }

        public ScheduledTaskThumbnailViewModel CreateViewModel(IScheduledTask task)
        {
            // Arms are tested top to bottom, so a task implementing both IIntervention and IEvent
            // becomes an intervention thumbnail. Null matches neither type pattern and falls
            // through to the discard, which returns null.
            return task switch
            {
                IIntervention intervention => new InterventionThumbnailViewModel(_navigationMapService,
                    _callService, _userService, _userMessageManager, _invoiceService, _interventionReportService,
                    _navigationManager, _actionInProgressMessagingService, _invoicePaymentMessagingService, _equipmentService,
                    _attachmentService, _customFieldService, intervention),
                IEvent evt => new EventThumbnailViewModel(evt),
                _ => null
            };
        }
    }
}
