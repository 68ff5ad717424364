/*
 * Loads a report's PDF by id and returns the Telerik DocumentSource wrapped in the toolkit's
 * IRight result.
 */
using System;
using System.Threading.Tasks;
using Velvivio.Model.Invoice.Item;
using Velvivio.Toolkit;
using Telerik.XamarinForms.PdfViewer;

namespace Velvivio.ViewModel.InterventionReport
{
    public interface IInterventionReportPdfViewModel
    {
        Task<IRight<DocumentSource>> Initialize(Guid interventionReportId);
    }
}
