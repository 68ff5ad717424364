/*
 * Invoice lines list: Initialize takes the invoice id and the view source, and
 * DisplayActionForLine acts on a chosen line summary.
 */
using System;
using System.Threading.Tasks;
using Velvivio.Model.Document;

namespace Velvivio.ViewModel.Invoice.Item
{
    public interface IInvoiceItemsViewModel
    {
        Task DisplayActionForLine(IInvoiceItemSummaryViewModel invoiceItemSummaryViewModel);

        Task Initialize(Guid invoiceId, ViewSourceEnum viewSource);
    }
}
