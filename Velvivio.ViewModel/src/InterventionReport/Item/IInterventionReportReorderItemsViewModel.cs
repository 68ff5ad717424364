/*
 * Reordering view for report lines, given the report id, its current item list and the connected
 * user.
 */
using System;
using System.Collections.Generic;
using Velvivio.Model.InterventionReport.Item;
using Velvivio.Model.User;

namespace Velvivio.ViewModel.InterventionReport.Item
{
    public interface IInterventionReportReorderItemsViewModel
    {
        void Initialize(Guid interventionReportId, IList<IInterventionReportItem> items, IUser connectedUser);
    }
}
