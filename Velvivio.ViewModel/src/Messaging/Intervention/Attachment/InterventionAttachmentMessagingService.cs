using System;
using Velvivio.Model.Intervention.Attachment;
using Velvivio.Toolkit.Messaging;
using Velvivio.ViewModel.Intervention.Detail;

namespace Velvivio.ViewModel.Messaging.Intervention.Attachment
{
    /// <summary>
    /// Defines the messaging service for the intervention attachment.
    /// </summary>
    public class InterventionAttachmentMessagingService : IInterventionAttachmentMessagingService
    {
        /// <summary>
        /// Defines the unique subscriber used to bind and unbind the messages.
        /// </summary>
        private static readonly object UniqueSubscriber = new object();
        
        
        /// <summary>
        /// Defines the <see cref="IMessagingService"/> used by the sending / receiving messaging methods.
        /// </summary>
        private readonly IMessagingService _messagingService;


        /// <summary>
        /// Instantiates a new instance of the <see cref="InterventionAttachmentMessagingService"/> class with its required dependencies.
        /// </summary>
        /// <param name="messagingService">Defines the <see cref="IMessagingService"/> used by the sending / receiving messaging methods.</param>
        public InterventionAttachmentMessagingService(IMessagingService messagingService)
        {
            _messagingService = messagingService;
        }


        /// <summary>
        /// Publishes an "attachment updated" event.
        /// </summary>
        /// <param name="sender">Defines the instance that initiated the publication.</param>
        /// <param name="attachment">Defines the intervention attachment.</param>
        public void OnAttachmentUpdated(IInterventionAttachmentDetailsViewModel sender, IInterventionAttachmentInfo attachment)
        {
            _messagingService.Send(sender, "UPDATE_INTERVENTION_ATTACHMENT", attachment);
        }


        /// <summary>
        /// Publishes an "attachment deleted" event.
        /// </summary>
        /// <param name="sender">Defines the instance that initiated the publication.</param>
        /// <param name="attachment">Defines the intervention attachment.</param>
        public void OnAttachmentDeleted(IInterventionAttachmentViewModel sender, IInterventionAttachmentInfo attachment)
        {
            _messagingService.Send(sender, "DELETE_INTERVENTION_ATTACHMENT", attachment);
        }


        /// <summary>
        /// Publishes an "attachment name confirmed" event.
        /// </summary>
        /// <param name="sender">Defines the instance that initiated the publication.</param>
        /// <param name="attachmentName">Defines the intervention attachment name.</param>
        public void OnAttachmentNameConfirmed(IInterventionAttachmentValidationViewModel sender, string attachmentName)
        {
            // Delivered only while a one-shot binding from BindAttachmentNameConfirmed is active.
            _messagingService.Send(sender, "CONFIRM_INTERVENTION_ATTACHMENT_NAME", attachmentName);
        }
        

        /// <summary>
        /// Binds the given delegate to the "attachment updated" event.
        /// </summary>
        /// <param name="callback">Defines the callback to invoke when the event is triggered.</param>
        public void BindAttachmentUpdated(Action<IInterventionAttachmentDetailsViewModel, IInterventionAttachmentInfo> callback)
        {
            // Clears any earlier binding so only the latest callback receives updates.
            UnbindAttachmentUpdated();
            // Persistent: this binding is not dropped on delivery, unlike the name confirmation
            // channel.
            _messagingService.Subscribe<IInterventionAttachmentDetailsViewModel, IInterventionAttachmentInfo>(
                UniqueSubscriber,
                "UPDATE_INTERVENTION_ATTACHMENT",
                (sender, arg) => { callback?.Invoke(sender, arg); });
        }
        

        /// <summary>
        /// Binds the given delegate to the "attachment deleted" event.
        /// </summary>
        /// <param name="callback">Defines the callback to invoke when the event is triggered.</param>
        public void BindAttachmentDeleted(Action<IInterventionAttachmentViewModel, IInterventionAttachmentInfo> callback)
        {
            // Replaces the previous delete callback on the shared static subscriber.
            UnbindAttachmentDeleted();
            // Persistent binding; every deletion message reaches the callback.
            _messagingService.Subscribe<IInterventionAttachmentViewModel, IInterventionAttachmentInfo>(
                UniqueSubscriber,
                "DELETE_INTERVENTION_ATTACHMENT",
                (sender, arg) => { callback?.Invoke(sender, arg); });
        }
        
        
        /// <summary>
        /// Binds the given delegate to the "attachment name confirmed" event.
        /// </summary>
        /// <param name="callback">Defines the callback to invoke when the event is triggered.</param>
        public void BindAttachmentNameConfirmed(Action<IInterventionAttachmentValidationViewModel, string> callback)
        {
            // Clears an earlier binding, which may never have fired, before subscribing again.
            UnbindAttachmentNameConfirmed();
            _messagingService.Subscribe<IInterventionAttachmentValidationViewModel, string>(
                UniqueSubscriber,
                "CONFIRM_INTERVENTION_ATTACHMENT_NAME",
                (sender, arg) =>
                {
                    // One-shot: the binding is removed before the callback, so later confirmations
                    // are ignored until bound again.
                    UnbindAttachmentNameConfirmed();
                    callback?.Invoke(sender, arg);
                });
        }


        /// <summary>
        /// Unbinds the delegate bound to the "attachment updated" channel.
        /// </summary>
        private void UnbindAttachmentUpdated()
        {
            // All three channels share one static subscriber and differ only by key and type pair.
            _messagingService.Unsubscribe<IInterventionAttachmentDetailsViewModel, IInterventionAttachmentInfo>(
                UniqueSubscriber,
                "UPDATE_INTERVENTION_ATTACHMENT");
        }


        /// <summary>
        /// Unbinds the delegate bound to the "attachment deleted" channel.
        /// </summary>
        private void UnbindAttachmentDeleted()
        {
            _messagingService.Unsubscribe<IInterventionAttachmentViewModel, IInterventionAttachmentInfo>(
                UniqueSubscriber,
                "DELETE_INTERVENTION_ATTACHMENT");
        }


        /// <summary>
        /// Unbinds the delegate bound to the "attachment name confirmed" channel.
        /// </summary>
        private void UnbindAttachmentNameConfirmed()
        {
            _messagingService.Unsubscribe<IInterventionAttachmentValidationViewModel, string>(
                UniqueSubscriber,
                "CONFIRM_INTERVENTION_ATTACHMENT_NAME");
        }
    }
}
