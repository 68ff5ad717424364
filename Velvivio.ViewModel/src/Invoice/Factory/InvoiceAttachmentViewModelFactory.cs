/*
 * Builds attachment view models for invoices. Each one gets the launcher, invoice, attachment,
 * messaging, user-message and navigation services that the factory received once at construction,
 * plus the attachment info passed in on each call. Every view model created by one factory
 * instance therefore holds the same service references.
 */
using Velvivio.Model.Invoice.Attachment;
using Velvivio.Service;
using Velvivio.Service.Invoice;
using Velvivio.Service.Invoice.Attachment;
using Velvivio.Toolkit.UserMessage;
using Velvivio.ViewModel.Invoice.Attachment;
using Velvivio.ViewModel.Messaging.ActionInProgress;
using Velvivio.ViewModel.Messaging.Attachment;
using Velvivio.ViewModel.Messaging.Invoice.Attachment;
using Velvivio.ViewModel.Navigation;

namespace Velvivio.ViewModel.Invoice.Factory
{
    public class InvoiceAttachmentViewModelFactory : IInvoiceAttachmentViewModelFactory
    {
        /// <summary>
        /// These references are kept only to be forwarded to each InvoiceAttachmentViewModel; the
        /// factory itself calls none of them.
        /// </summary>
        private readonly ILauncherService _launcherService;
        private readonly IInvoiceService _invoiceService;
        private readonly IInvoiceAttachmentService _attachmentService;
        private readonly IInvoiceAttachmentMessagingService _invoiceAttachmentMessagingService;
        private readonly IAttachmentMessagingService _attachmentMessagingService;
        private readonly IActionInProgressMessagingService _actionInProgressMessagingService;
        private readonly IUserMessageManager _userMessageManager;
        private readonly INavigationManager _navigationManager;

        /// <summary>
        /// Stores the injected services unchanged, without any null checks.
        /// </summary>
        public InvoiceAttachmentViewModelFactory(ILauncherService launcherService, IInvoiceService invoiceService, IInvoiceAttachmentService attachmentService, IInvoiceAttachmentMessagingService invoiceAttachmentMessagingService, IAttachmentMessagingService attachmentMessagingService, IActionInProgressMessagingService actionInProgressMessagingService, IUserMessageManager userMessageManager, INavigationManager navigationManager)
        {
            this._launcherService = launcherService;
            this._invoiceService = invoiceService;
            this._attachmentService = attachmentService;
            this._invoiceAttachmentMessagingService = invoiceAttachmentMessagingService;
            this._attachmentMessagingService = attachmentMessagingService;
            this._actionInProgressMessagingService = actionInProgressMessagingService;
            this._userMessageManager = userMessageManager;
            this._navigationManager = navigationManager;
        }

        /// <summary>
        /// Returns a new view model on every call and never a cached one, so two calls with the
        /// same attachment give two independent instances bound to the same services.
        /// </summary>
        public IInvoiceAttachmentViewModel CreateViewModel(IInvoiceAttachmentInfo attachment)
        {
            return new InvoiceAttachmentViewModel(_launcherService, _invoiceService, _attachmentService, _invoiceAttachmentMessagingService, _attachmentMessagingService, _actionInProgressMessagingService, _userMessageManager, _navigationManager, attachment);
        }
    }
}
