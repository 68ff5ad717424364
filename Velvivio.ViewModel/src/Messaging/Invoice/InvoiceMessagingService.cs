using System;
using System.Collections.Generic;
using Velvivio.Model.Invoice.Item;
using Velvivio.Toolkit.Messaging;
using Velvivio.ViewModel.Invoice.Item;

namespace Velvivio.ViewModel.Messaging.Invoice
{
    /// <summary>
    /// Defines the messaging service for the invoice project.
    /// </summary>
    public class InvoiceMessagingService : IInvoiceMessagingService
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
        /// Instantiates a new instance of the <see cref="InvoiceMessagingService"/> class with its required dependencies.
        /// </summary>
        /// <param name="messagingService">Defines the <see cref="IMessagingService"/> used by the sending / receiving messaging methods.</param>
        public InvoiceMessagingService(IMessagingService messagingService)
        {
            _messagingService = messagingService;
        }


        /// <summary>
        /// Binds the given delegate to the "item added" event.
        /// </summary>
        /// <param name="callback">Defines the callback to invoke when the event is triggered.</param>
        public void BindAddItem(Action<IInvoiceItemDetailViewModel, IInvoiceItem> callback)
        {
            // Removes the previous "add" binding so repeated binds never stack callbacks on the
            // shared subscriber.
            UnbindItemAdded();
            // The key and type pair here must match OnAddItem and UnbindItemAdded exactly.
            _messagingService.Subscribe<IInvoiceItemDetailViewModel, IInvoiceItem>(
                UniqueSubscriber,
                "ADD_INVOICE_ITEM",
                (sender, arg) =>
                {
                    // Unbinding before invoking makes this one-shot; a callback that binds again
                    // is not removed by this line.
                    UnbindItemAdded();
                    callback?.Invoke(sender, arg);
                });
        }


        /// <summary>
        /// Binds the given delegate to the "item updated" event.
        /// </summary>
        /// <param name="callback">Defines the callback to invoke when the event is triggered.</param>
        public void BindUpdateItem(Action<IInvoiceItemDetailViewModel, IInvoiceItem> callback)
        {
            // Same replace-then-subscribe pattern as for added items, on its own channel.
            UnbindItemUpdated();
            _messagingService.Subscribe<IInvoiceItemDetailViewModel, IInvoiceItem>(
                UniqueSubscriber,
                "UPDATE_INVOICE_ITEM",
                (sender, arg) =>
                {
                    // One-shot: later "update" messages are dropped until the screen binds again.
                    UnbindItemUpdated();
                    callback?.Invoke(sender, arg);
                });
        }


        /// <summary>
        /// Binds the given delegate to the "item reordered" event.
        /// </summary>
        /// <param name="callback">Defines the callback to invoke when the event is triggered.</param>
        public void BindReorderItems(Action<IInvoiceReorderItemsViewModel, IList<IInvoiceItem>> callback)
        {
            // The "reorder" channel uses a different sender type, so it never collides with add or
            // update.
            UnbindItemsReordered();
            _messagingService.Subscribe<IInvoiceReorderItemsViewModel, IList<IInvoiceItem>>(
                UniqueSubscriber,
                "REORDER_INVOICE_ITEMS",
                (sender, arg) =>
                {
                    // One-shot; the list is handed over as sent, so any change to it is seen by
                    // both sides.
                    UnbindItemsReordered();
                    callback?.Invoke(sender, arg);
                });
        }


        /// <summary>
        /// Publishes an "item added" event.
        /// </summary>
        /// <param name="sender">Defines the instance that initiated the publication.</param>
        /// <param name="item">Defines the invoice item.</param>
        public void OnAddItem(IInvoiceItemDetailViewModel sender, IInvoiceItem item)
        {
            // Reaches a subscriber only if a matching bind is active; otherwise the message is
            // lost.
            _messagingService.Send(sender, "ADD_INVOICE_ITEM", item);
        }


        /// <summary>
        /// Publishes an "item updated" event.
        /// </summary>
        /// <param name="sender">Defines the instance that initiated the publication.</param>
        /// <param name="item">Defines the invoice item.</param>
        public void OnUpdateItem(IInvoiceItemDetailViewModel sender, IInvoiceItem item)
        {
            _messagingService.Send(sender, "UPDATE_INVOICE_ITEM", item);
        }


        /// <summary>
        /// Publishes an "item reordered" event.
        /// </summary>
        /// <param name="sender">Defines the instance that initiated the publication.</param>
        /// <param name="items">Defines the list of reordered invoice items.</param>
        public void OnReorderItems(IInvoiceReorderItemsViewModel sender, IList<IInvoiceItem> items)
        {
            _messagingService.Send(sender, "REORDER_INVOICE_ITEMS", items);
        }


        /// <summary>
        /// Unbinds the delegate bound to the "item added" channel.
        /// </summary>
        private void UnbindItemAdded()
        {
            // All three channels share one static subscriber, told apart only by message key and
            // type pair.
            _messagingService.Unsubscribe<IInvoiceItemDetailViewModel, IInvoiceItem>(
                UniqueSubscriber,
                "ADD_INVOICE_ITEM");
        }


        /// <summary>
        /// Unbinds the delegate bound to the "item updated" channel.
        /// </summary>
        private void UnbindItemUpdated()
        {
            _messagingService.Unsubscribe<IInvoiceItemDetailViewModel, IInvoiceItem>(
                UniqueSubscriber,
                "UPDATE_INVOICE_ITEM");
        }


        /// <summary>
        /// Unbinds the delegate bound to the "item reordered" channel.
        /// </summary>
        private void UnbindItemsReordered()
        {
            _messagingService.Unsubscribe<IInvoiceReorderItemsViewModel, IList<IInvoiceItem>>(
                UniqueSubscriber,
                "REORDER_INVOICE_ITEMS");
        }
    }
}
