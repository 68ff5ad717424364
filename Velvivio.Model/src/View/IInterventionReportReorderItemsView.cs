/*
 * Reorders a report's lines and receives the report id, the items and the connected user; each
 * item's LineNumber is settable.
 */
using System;
using System.Collections.Generic;
using Velvivio.Model.InterventionReport.Item;
using Velvivio.Model.User;

namespace Velvivio.Model.View
{
    public interface IInterventionReportReorderItemsView : IView
    {
        void Initialize(Guid interventionReportId,
                        IList<IInterventionReportItem> items,
                        IUser connectedUser);
    }
}
