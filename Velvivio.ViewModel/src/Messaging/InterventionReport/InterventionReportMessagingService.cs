/*
 * Coordinates intervention report item add, update and reorder results between item view models
 * and their listener over the messaging service. Each key has one handler tied to a static
 * subscriber object that all instances share. Every handler here is one-shot: it unsubscribes
 * itself before running the callback, so a listener must call the matching Bind again before each
 * message it expects.
 */
using System;
using System.Collections.Generic;
using Velvivio.Model.InterventionReport.Item;
using Velvivio.Toolkit.Messaging;
using Velvivio.ViewModel.InterventionReport.Item;

namespace Velvivio.ViewModel.Messaging.InterventionReport
{
    public class InterventionReportMessagingService : IInterventionReportMessagingService
    {
        /// <summary>
        /// This object is shared by every instance, so a Bind from one instance replaces a handler
        /// bound by another instance for the same key.
        /// </summary>
        private static readonly object UniqueSubscriber = new object();

        private readonly IMessagingService _messagingService;

        public InterventionReportMessagingService(IMessagingService messagingService)
        {
            _messagingService = messagingService;
        }

        public void BindAddItem(Action<IInterventionReportItemDetailViewModel, IInterventionReportItem> callback)
        {
            UnbindItemAdded();
            _messagingService.Subscribe<IInterventionReportItemDetailViewModel, IInterventionReportItem>(UniqueSubscriber, "ADD_INTERVENTION_REPORT_ITEM", (sender, arg) =>
            {
                // Because of this unbind, a second add message sent before any rebind is not
                // delivered to this callback, and a callback that rebinds keeps its fresh handler.
                UnbindItemAdded();
                callback?.Invoke(sender, arg);
            });
        }

        public void BindUpdateItem(Action<IInterventionReportItemDetailViewModel, IInterventionReportItem> callback)
        {
            UnbindItemUpdated();
            _messagingService.Subscribe<IInterventionReportItemDetailViewModel, IInterventionReportItem>(UniqueSubscriber, "UPDATE_INTERVENTION_REPORT_ITEM", (sender, arg) =>
            {
                // Update follows the same once-per-Bind rule as add, using the same sender and
                // item types under a different key.
                UnbindItemUpdated();
                callback?.Invoke(sender, arg);
            });
        }

        public void BindReorderItems(Action<IInterventionReportReorderItemsViewModel, IList<IInterventionReportItem>> callback)
        {
            UnbindItemsReordered();
            // The payload is the whole reordered list sent as one argument, typed
            // IList<IInterventionReportItem> in Subscribe, Send and Unsubscribe alike.
            _messagingService.Subscribe<IInterventionReportReorderItemsViewModel, IList<IInterventionReportItem>>(UniqueSubscriber, "REORDER_INTERVENTION_REPORT_ITEMS", (sender, arg) =>
            {
                UnbindItemsReordered();
                callback?.Invoke(sender, arg);
            });
        }

        public void OnAddItem(IInterventionReportItemDetailViewModel sender, IInterventionReportItem item) =>
            _messagingService.Send(sender, "ADD_INTERVENTION_REPORT_ITEM", item);

        public void OnUpdateItem(IInterventionReportItemDetailViewModel sender, IInterventionReportItem item) =>
            _messagingService.Send(sender, "UPDATE_INTERVENTION_REPORT_ITEM", item);

        /// <summary>
        /// This list reaches a reorder callback only if BindReorderItems was called after the last
        /// reorder message, because the earlier handler removed itself.
        /// </summary>
        public void OnReorderItems(IInterventionReportReorderItemsViewModel sender, IList<IInterventionReportItem> items) =>
            _messagingService.Send(sender, "REORDER_INTERVENTION_REPORT_ITEMS", items);

        private void UnbindItemAdded() =>
            _messagingService.Unsubscribe<IInterventionReportItemDetailViewModel, IInterventionReportItem>(UniqueSubscriber, "ADD_INTERVENTION_REPORT_ITEM");

        private void UnbindItemUpdated() =>
            _messagingService.Unsubscribe<IInterventionReportItemDetailViewModel, IInterventionReportItem>(UniqueSubscriber, "UPDATE_INTERVENTION_REPORT_ITEM");

        private void UnbindItemsReordered() =>
            _messagingService.Unsubscribe<IInterventionReportReorderItemsViewModel, IList<IInterventionReportItem>>(UniqueSubscriber, "REORDER_INTERVENTION_REPORT_ITEMS");
    }
}
