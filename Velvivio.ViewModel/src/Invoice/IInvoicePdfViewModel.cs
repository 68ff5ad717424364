/*
 * Loads an invoice PDF by id and returns a Telerik DocumentSource inside the toolkit's IRight
 * result.
 */
using System;
using System.Threading.Tasks;
using Velvivio.Model.Invoice.Item;
using Velvivio.Toolkit;
using Telerik.XamarinForms.PdfViewer;

namespace Velvivio.ViewModel.Invoice
{
    public interface IInvoicePdfViewModel
    {
        Task<IRight<DocumentSource>> Initialize(Guid invoiceId);
    }
}
