using System;
using Velvivio.Model.Invoice.Attachment;
using Velvivio.Toolkit.Messaging;
using Velvivio.ViewModel.Invoice.Attachment;

namespace Velvivio.ViewModel.Messaging.Invoice.Attachment
{
    /// <summary>
    /// Defines the messaging service for the invoice attachment.
    /// </summary>
    public class InvoiceAttachmentMessagingService : IInvoiceAttachmentMessagingService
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
        /// Instantiates a new instance of the <see cref="InvoiceAttachmentMessagingService"/> class with its required dependencies.
        /// </summary>
        /// <param name="messagingService">Defines the <see cref="IMessagingService"/> used by the sending / receiving messaging methods.</param>
        public InvoiceAttachmentMessagingService(IMessagingService messagingService)
        {
            _messagingService = messagingService;
        }


        /// <summary>
        /// Binds the given delegate to the "attachment name confirmed" event.
        /// </summary>
        /// <param name="callback">Defines the callback to invoke when the event is triggered.</param>
        public void BindAttachmentNameConfirmed(Action<IInvoiceAttachmentValidationViewModel, string> callback)
        {
            // Clears the previous binding so binding twice never yields two callbacks.
            UnbindAttachmentNameConfirmed();
            _messagingService.Subscribe<IInvoiceAttachmentValidationViewModel, string>(
                UniqueSubscriber,
                "CONFIRM_INVOICE_ATTACHMENT_NAME",
                (sender, arg) =>
                {
                    // Only this channel in the class is one-shot; the update and delete bindings
                    // stay active.
                    UnbindAttachmentNameConfirmed();
                    callback?.Invoke(sender, arg);
                });
        }


        /// <summary>
        /// Binds the given delegate to the "attachment updated" event.
        /// </summary>
        /// <param name="callback">Defines the callback to invoke when the event is triggered.</param>
        public void BindAttachmentUpdated(Action<IInvoiceAttachmentDetailsViewModel, IInvoiceAttachmentInfo> callback)
        {
            // Unlike the name confirmation, this binding is not dropped on delivery and stays
            // until bound again.
            UnbindAttachmentUpdated();
            _messagingService.Subscribe<IInvoiceAttachmentDetailsViewModel, IInvoiceAttachmentInfo>(
                UniqueSubscriber,
                "UPDATE_INVOICE_ATTACHMENT",
                (sender, arg) => { callback?.Invoke(sender, arg); });
        }


        /// <summary>
        /// Binds the given delegate to the "attachment deleted" event.
        /// </summary>
        /// <param name="callback">Defines the callback to invoke when the event is triggered.</param>
        public void BindAttachmentDeleted(Action<IInvoiceAttachmentViewModel, IInvoiceAttachmentInfo> callback)
        {
            // Bind again to replace the callback; this binding also persists after each message.
            UnbindAttachmentDeleted();
            _messagingService.Subscribe<IInvoiceAttachmentViewModel, IInvoiceAttachmentInfo>(
                UniqueSubscriber,
                "DELETE_INVOICE_ATTACHMENT",
                (sender, arg) => { callback?.Invoke(sender, arg); });
        }


        /// <summary>
        /// Publishes an "attachment name confirmed" event.
        /// </summary>
        /// <param name="sender">Defines the instance that initiated the publication.</param>
        /// <param name="attachmentName">Defines the invoice attachment name.</param>
        public void OnAttachmentNameConfirmed(IInvoiceAttachmentValidationViewModel sender, string attachmentName)
        {
            // Delivered only while a one-shot binding is active; afterwards it is lost until a new
            // bind.
            _messagingService.Send(sender, "CONFIRM_INVOICE_ATTACHMENT_NAME", attachmentName);
        }


        /// <summary>
        /// Publishes an "attachment updated" event.
        /// </summary>
        /// <param name="sender">Defines the instance that initiated the publication.</param>
        /// <param name="attachment">Defines the invoice attachment.</param>
        public void OnAttachmentUpdated(IInvoiceAttachmentDetailsViewModel sender, IInvoiceAttachmentInfo attachment)
        {
            _messagingService.Send(sender, "UPDATE_INVOICE_ATTACHMENT", attachment);
        }


        /// <summary>
        /// Publishes an "attachment deleted" event.
        /// </summary>
        /// <param name="sender">Defines the instance that initiated the publication.</param>
        /// <param name="attachment">Defines the invoice attachment.</param>
        public void OnAttachmentDeleted(IInvoiceAttachmentViewModel sender, IInvoiceAttachmentInfo attachment)
        {
            _messagingService.Send(sender, "DELETE_INVOICE_ATTACHMENT", attachment);
        }


        /// <summary>
        /// Unbinds the delegate bound to the "attachment name confirmed" channel.
        /// </summary>
        private void UnbindAttachmentNameConfirmed()
        {
            // The shared static subscriber means all instances share these three channels.
            _messagingService.Unsubscribe<IInvoiceAttachmentValidationViewModel, string>(
                UniqueSubscriber,
                "CONFIRM_INVOICE_ATTACHMENT_NAME");
        }


        /// <summary>
        /// Unbinds the delegate bound to the "attachment updated" channel.
        /// </summary>
        private void UnbindAttachmentUpdated()
        {
            _messagingService.Unsubscribe<IInvoiceAttachmentDetailsViewModel, IInvoiceAttachmentInfo>(
                UniqueSubscriber,
                "UPDATE_INVOICE_ATTACHMENT");
        }


        /// <summary>
        /// Unbinds the delegate bound to the "attachment deleted" channel.
        /// </summary>
        private void UnbindAttachmentDeleted()
        {
            _messagingService.Unsubscribe<IInvoiceAttachmentViewModel, IInvoiceAttachmentInfo>(
                UniqueSubscriber,
                "DELETE_INVOICE_ATTACHMENT");
        }
    }
}
