/*
 * Declares add, update and reorder events for intervention report items, each as a Bind method and
 * an On method with matching sender and payload types.
 */
using Velvivio.Model.InterventionReport.Item;
using Velvivio.ViewModel.InterventionReport.Item;
using System;
using System.Collections.Generic;

namespace Velvivio.ViewModel.Messaging.InterventionReport
{
    public interface IInterventionReportMessagingService
    { 
        void BindAddItem(Action<IInterventionReportItemDetailViewModel, IInterventionReportItem> callback);
        void BindUpdateItem(Action<IInterventionReportItemDetailViewModel, IInterventionReportItem> callback);
        /// <summary>
        /// Reordering passes the whole item list rather than one item, and its sender is the
        /// reorder view model instead of the item detail view model used by add and update.
        /// </summary>
        void BindReorderItems(Action<IInterventionReportReorderItemsViewModel, IList<IInterventionReportItem>> callback);

        void OnAddItem(IInterventionReportItemDetailViewModel sender, IInterventionReportItem item);
        void OnUpdateItem(IInterventionReportItemDetailViewModel sender, IInterventionReportItem item);
        void OnReorderItems(IInterventionReportReorderItemsViewModel sender, IList<IInterventionReportItem> items);
    }
}
