using System;
using System.Linq;
using System.Threading.Tasks;
using Velvivio.Model.Authentication;
using Velvivio.Model.HttpRequest;
using Velvivio.Model.HttpRequest.Base;
using Velvivio.Model.InterventionReport;
using Velvivio.Model.InterventionReport.Item;
using Velvivio.Model.InterventionReport.ItemType;
using Velvivio.Model.InterventionReport.Json;
using Velvivio.Model.Invoice;
using Velvivio.Model.Invoice.Item;
using Velvivio.Model.Invoice.ItemType;
using Velvivio.Model.Invoice.Json;
using Velvivio.Toolkit.Helper;

namespace Velvivio.Service.Cache.Network
{
    public partial class NetworkRequestCacheService
    {
        /// <summary>
        /// Resolves a 409 met while replaying the queue. When a queued report or invoice creation
        /// (or a report transfer) meets a document the server already holds, the server's copy
        /// replaces the local one in the caches, local lines the server lacks are added to the
        /// server's document, and the local document's remaining queued requests are discarded.
        /// Any other conflict means the server refused the command for its current state, so the
        /// request is dropped too. Returns false only when the conflict could not be handled, which
        /// keeps the request at the head of the queue.
        /// </summary>
        private async Task<bool> MergeData(HttpResult<object> conflict, IHttpRequest httpRequest)
        {
            switch (httpRequest)
            {
                case IHttpInterventionReportTransferRequest transferRequest:
                    {
                        var serverInvoice = ReadConflict<InvoiceConflictJson>(conflict);
                        if (serverInvoice == null || !Guid.TryParse(serverInvoice.Id, out _))
                            return true;

                        await AdoptInvoice(transferRequest.InvoiceId, serverInvoice).ConfigureAwait(false);
                        _mergedDocumentIds.Add(transferRequest.InvoiceId);
                        return true;
                    }
                case IHttpInterventionReportRequest reportRequest:
                    {
                        var serverReport = ReadConflict<InterventionReportConflictJson>(conflict);
                        if (serverReport == null || !Guid.TryParse(serverReport.Id, out var serverReportId) || serverReportId == reportRequest.InterventionReportId)
                            return true;

                        var localReportId = reportRequest.InterventionReportId;
                        var localItems = await _interventionReportItemService.Get(localReportId).ConfigureAwait(false);

                        await _interventionReportCache.Remove(localReportId);
                        await _interventionReportItemCache.RemoveAll(localReportId);
                        await _interventionReportAttachmentCache.RemoveAll(localReportId);
                        await _interventionReportCache.Remove(serverReportId);
                        await _interventionReportItemCache.RemoveAll(serverReportId);
                        await _interventionReportAttachmentCache.RemoveAll(serverReportId);

                        await _interventionReportCache.Insert(InterventionReportToCreate.FromConflict(serverReport).ToRaw());
                        await _interventionReportItemCache.Insert(serverReport.Items.Select(i => i.ToRaw(serverReport.Id)));
                        await _interventionReportAttachmentCache.Insert(serverReport.Attachments.Select(a => a.ToRaw(serverReport.Id)));

                        // The local document is marked merged first, so its own queued requests
                        // are discarded while the lines re-created below are sent.
                        _mergedDocumentIds.Add(localReportId);
                        await ReplaceInterventionReportId(localReportId, serverReportId).ConfigureAwait(false);

                        // Lines are appended after the server's last line, in their local order.
                        var lineNumber = serverReport.Items.Count;
                        foreach (var item in localItems.Where(i => CheckItemIfAlreadyExists(serverReport.Items, i)))
                        {
                            lineNumber++;
                            var mergedItem = new InterventionReportItem(item.Id, serverReportId, lineNumber, item.Date,
                                new InterventionReportItemType(item.Type.ItemType, item.Type.ItemTypeAssocId), item.Designation, item.Quantity,
                                item.Creator, item.Modifier, item.Validator);
                            await _interventionReportItemService.New(mergedItem).ConfigureAwait(false);
                        }

                        return true;
                    }
                case IHttpInvoiceRequest invoiceRequest:
                    {
                        var serverInvoice = ReadConflict<InvoiceConflictJson>(conflict);
                        if (serverInvoice == null || !Guid.TryParse(serverInvoice.Id, out var serverInvoiceId) || serverInvoiceId == invoiceRequest.InvoiceId)
                            return true;

                        var localInvoiceId = invoiceRequest.InvoiceId;
                        var localItems = await _invoiceItemService.Get(localInvoiceId).ConfigureAwait(false);

                        await AdoptInvoice(localInvoiceId, serverInvoice).ConfigureAwait(false);
                        _mergedDocumentIds.Add(localInvoiceId);

                        var lineNumber = serverInvoice.Items.Count;
                        foreach (var item in localItems.Where(i => CheckItemIfAlreadyExists(serverInvoice.Items, i)))
                        {
                            lineNumber++;
                            var mergedItem = new InvoiceItem(item.Id, serverInvoiceId, lineNumber,
                                new InvoiceItemType(item.Type.ItemType, item.Type.ItemTypeAssocId), item.Designation, item.Quantity,
                                item.UnitPrice, item.TaxRate, item.Creator, item.Modifier, item.Validator);
                            await _invoiceItemService.New(mergedItem).ConfigureAwait(false);
                        }

                        return true;
                    }
                default:
                    return true;
            }
        }

        /// <summary>
        /// Replaces the local invoice and the server's earlier copy in the caches by the invoice,
        /// lines and attachments of the conflict payload.
        /// </summary>
        private async Task AdoptInvoice(Guid localInvoiceId, InvoiceConflictJson serverInvoice)
        {
            var serverInvoiceId = Guid.Parse(serverInvoice.Id);

            await _invoiceCache.Remove(localInvoiceId);
            await _invoiceItemCache.RemoveAll(localInvoiceId);
            await _invoiceAttachmentCache.RemoveAll(localInvoiceId);
            await _invoiceCache.Remove(serverInvoiceId);
            await _invoiceItemCache.RemoveAll(serverInvoiceId);
            await _invoiceAttachmentCache.RemoveAll(serverInvoiceId);

            await _invoiceCache.Insert(InvoiceForInterventionToCreate.FromConflict(serverInvoice).ToRaw());
            await _invoiceItemCache.Insert(serverInvoice.Items.Select(i => i.ToRaw(serverInvoice.Id)));
            await _invoiceAttachmentCache.Insert(serverInvoice.Attachments.Select(a => a.ToRaw(serverInvoice.Id)));
        }

        /// <summary>
        /// The conflict payload travels in the reply's data; null when it is missing or is not of
        /// the expected shape.
        /// </summary>
        private static T ReadConflict<T>(HttpResult<object> conflict) where T : class
        {
            T result = null;
            if (conflict?.Data == null || !JsonHelper.TryDeserializeObject(conflict.Data.ToString(), ref result))
                return null;

            return result;
        }
    }
}
