/*
 * Passes intervention report attachment events between view models over the messaging service.
 * These events are a confirmed name from the validation view model, an update from the details
 * view model and a deletion from IInterventionReportAttachmentViewModel. All handlers are
 * registered under one static subscriber object, so each key keeps only the handler from the
 * latest Bind across every instance. The name-confirmed handler removes itself on the first
 * message, while the update and delete handlers stay until they are bound again. Each key keeps
 * the same sender and argument types across its Subscribe, Send and Unsubscribe calls.
 */
using System;
using Velvivio.Model.InterventionReport.Attachment;
using Velvivio.Toolkit.Messaging;
using Velvivio.ViewModel.InterventionReport.Attachment;

namespace Velvivio.ViewModel.Messaging.InterventionReport.Attachment
{
    public class InterventionReportAttachmentMessagingService : IInterventionReportAttachmentMessagingService
    {
        /// <summary>
        /// One identity serves every instance of this class, and an Unsubscribe call must pass this
        /// same object to reach a handler bound here.
        /// </summary>
        private static readonly object UniqueSubscriber = new object();

        private readonly IMessagingService _messagingService;

        public InterventionReportAttachmentMessagingService(IMessagingService messagingService) =>
            _messagingService = messagingService;

        public void BindAttachmentNameConfirmed(Action<IInterventionReportAttachmentValidationViewModel, string> callback)
        {
            UnbindAttachmentNameConfirmed();
            _messagingService.Subscribe<IInterventionReportAttachmentValidationViewModel, string>(UniqueSubscriber, "CONFIRM_INTERVENTION_REPORT_ATTACHMENT_NAME", (sender, arg) =>
            {
                // The handler is removed before the callback runs, so a callback that binds again
                // for the next name confirmation keeps its new handler.
                UnbindAttachmentNameConfirmed();
                // With a null callback, the one-shot handler is still used up by the first
                // message.
                callback?.Invoke(sender, arg);
            });
        }

        public void BindAttachmentUpdated(Action<IInterventionReportAttachmentDetailsViewModel, IInterventionReportAttachmentInfo> callback)
        {
            UnbindAttachmentUpdated();
            _messagingService.Subscribe<IInterventionReportAttachmentDetailsViewModel, IInterventionReportAttachmentInfo>(UniqueSubscriber, "UPDATE_INTERVENTION_REPORT_ATTACHMENT", (sender, arg) =>
            {
                callback?.Invoke(sender, arg);
            });
        }

        public void BindAttachmentDeleted(Action<IInterventionReportAttachmentViewModel, IInterventionReportAttachmentInfo> callback)
        {
            UnbindAttachmentDeleted();
            // Deletions come from the attachment view model rather than the details view model
            // used for updates, so these types must match OnAttachmentDeleted and
            // UnbindAttachmentDeleted, not the update pair.
            _messagingService.Subscribe<IInterventionReportAttachmentViewModel, IInterventionReportAttachmentInfo>(UniqueSubscriber, "DELETE_INTERVENTION_REPORT_ATTACHMENT", (sender, arg) =>
            {
                callback?.Invoke(sender, arg);
            });
        }

        /// <summary>
        /// The payload is the name string itself, sent with the validation view model as sender.
        /// </summary>
        public void OnAttachmentNameConfirmed(IInterventionReportAttachmentValidationViewModel sender, string attachmentName) =>
             _messagingService.Send(sender, "CONFIRM_INTERVENTION_REPORT_ATTACHMENT_NAME", attachmentName);

        public void OnAttachmentUpdated(IInterventionReportAttachmentDetailsViewModel sender, IInterventionReportAttachmentInfo attachment) =>
            _messagingService.Send(sender, "UPDATE_INTERVENTION_REPORT_ATTACHMENT", attachment);

        public void OnAttachmentDeleted(IInterventionReportAttachmentViewModel sender, IInterventionReportAttachmentInfo attachment) =>
            _messagingService.Send(sender, "DELETE_INTERVENTION_REPORT_ATTACHMENT", attachment);

        private void UnbindAttachmentNameConfirmed() =>
            _messagingService.Unsubscribe<IInterventionReportAttachmentValidationViewModel, string>(UniqueSubscriber, "CONFIRM_INTERVENTION_REPORT_ATTACHMENT_NAME");

        private void UnbindAttachmentUpdated() =>
            _messagingService.Unsubscribe<IInterventionReportAttachmentDetailsViewModel, IInterventionReportAttachmentInfo>(UniqueSubscriber, "UPDATE_INTERVENTION_REPORT_ATTACHMENT");

        private void UnbindAttachmentDeleted() =>
            _messagingService.Unsubscribe<IInterventionReportAttachmentViewModel, IInterventionReportAttachmentInfo>(UniqueSubscriber, "DELETE_INTERVENTION_REPORT_ATTACHMENT");
    }
}
