/*
 * Report lines list: Initialize takes the report id and the view source, and DisplayActionForLine
 * acts on a chosen line summary.
 */
using System;
using System.Threading.Tasks;
using Velvivio.Model.Document;

namespace Velvivio.ViewModel.InterventionReport.Item
{
    public interface IInterventionReportItemsViewModel
    {
        Task DisplayActionForLine(IInterventionReportItemSummaryViewModel interventionReportItemSummaryViewModel);

        Task Initialize(Guid interventionReportId, ViewSourceEnum viewSource);
    }
}
