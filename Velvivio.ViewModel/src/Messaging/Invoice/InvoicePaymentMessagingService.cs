using System;
using Velvivio.Toolkit.Messaging;
using Velvivio.ViewModel.Invoice;

namespace Velvivio.ViewModel.Messaging.Invoice
{
    /// <summary>
    /// Defines the invoice messaging service related to the payments.
    /// </summary>
    public class InvoicePaymentMessagingService : IInvoicePaymentMessagingService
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
        /// Instantiates a new instance of the <see cref="InvoicePaymentMessagingService"/> class with its required dependencies.
        /// </summary>
        /// <param name="messagingService">Defines the <see cref="IMessagingService"/> used by the sending / receiving messaging methods.</param>
        public InvoicePaymentMessagingService(IMessagingService messagingService)
        {
            _messagingService = messagingService;
        }


        /// <summary>
        /// Binds the given delegate to the "set payment" event.
        /// </summary>
        /// <param name="callback">Defines the callback to invoke when the event is triggered.</param>
        public void BindSetPayment(Action<IInvoicePdfViewModel, Guid> callback)
        {
            // Replaces any earlier binding so only the latest callback receives the payment.
            UnbindPaymentSet();
            // Guid is a value type; the type pair must match Send and Unsubscribe for delivery.
            _messagingService.Subscribe<IInvoicePdfViewModel, Guid>(
                UniqueSubscriber,
                "SET_INVOICE_PAYMENT",
                (sender, arg) =>
                {
                    // One-shot: unbinds before the callback, so a second payment message is
                    // ignored until bound again.
                    UnbindPaymentSet();
                    callback?.Invoke(sender, arg);
                });
        }


        /// <summary>
        /// Publishes a "payment set" event.
        /// </summary>
        /// <param name="sender">Defines the sender.</param>
        /// <param name="interventionId">Defines the identifier of the intervention to set as payment.</param>
        public void OnSetPayment(IInvoicePdfViewModel sender, Guid interventionId)
        {
            // Guid.Empty is sent as is; nothing here filters it.
            _messagingService.Send(sender, "SET_INVOICE_PAYMENT", interventionId);
        }


        /// <summary>
        /// Unbinds the delegate bound to the "payment set" channel.
        /// </summary>
        private void UnbindPaymentSet()
        {
            _messagingService.Unsubscribe<IInvoicePdfViewModel, Guid>(
                UniqueSubscriber,
                "SET_INVOICE_PAYMENT");
        }
    }
}
