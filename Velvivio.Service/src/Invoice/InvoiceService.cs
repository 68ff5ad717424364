/*
 * Keeps invoices in step between a remote server and local caches for invoices, their items and
 * their attachments. Reads go to the cache or to the server. A server read rewrites the cached
 * invoice and replaces its cached items and attachments. Each write goes to the server first, and
 * the cached copy changes only after the server reports success. The server address is fetched
 * from the settings service on every call rather than stored. Raw records from both the cache and
 * the server become model objects through BuildInvoice, and InternalCreate resolves a create that
 * clashes with an invoice the server already holds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Velvivio.DataSource.Cache.Invoice;
using Velvivio.DataSource.Cache.Invoice.Attachment;
using Velvivio.DataSource.Invoice;
using Velvivio.DataSource.Invoice.Attachment;
using Velvivio.Model.Appointment;
using Velvivio.Model.Invoice;
using Velvivio.Model.Invoice.Status;
using Velvivio.Model.Invoice.Type;
using Velvivio.Model.Intervention;
using Velvivio.Model.Intervention.Type;
using Velvivio.Model.User;
using Velvivio.Service.InterventionType;
using Velvivio.Service.Settings;
using Velvivio.Service.User;
using Velvivio.Toolkit;
using Velvivio.Toolkit.UserMessage;
using Velvivio.Toolkit.Extensions;
using Velvivio.Resource;
using System.Linq;
using Velvivio.Model.Invoice.PaymentMethod;
using System.Net.Http;
using Velvivio.DataSource;
using Velvivio.DataSource.Cache;
using Velvivio.Model.Invoice.Item;
using Velvivio.Model.Invoice.Attachment;
using Velvivio.Model.UserSummary;

namespace Velvivio.Service.Invoice
{
    public partial class InvoiceService : IInvoiceService
    {
        /// <summary>
        /// The item and attachment caches are cleared and filled per invoice id
        /// (RemoveAll(invoiceId)), while the request fields reach the server at whatever URI
        /// settings returns at call time.
        /// </summary>
        private readonly IInvoiceCache _invoiceCache;
        private readonly IInvoiceItemCache _invoiceItemCache;
        private readonly IInvoiceAttachmentCache _invoiceAttachmentCache;
        private readonly IInvoiceRequest _invoiceRequest;
        private readonly IInvoiceItemRequest _invoiceItemRequest;
        private readonly IInvoiceAttachmentRequest _invoiceAttachmentRequest;
        private readonly ISettingsService _settingsService;
        private readonly IInterventionTypeService _interventionTypeService;
        private readonly IInvoiceItemService _invoiceItemService;
        private readonly IUserService _userService;
        private readonly IUserMessageManager _userMessageManager;

        public InvoiceService(IInvoiceCache invoiceCache,
                              IInvoiceItemCache invoiceItemCache,
                              IInvoiceAttachmentCache invoiceAttachmentCache,
                              IInvoiceRequest invoiceRequest,
                              IInvoiceItemRequest invoiceItemRequest,
                              IInvoiceAttachmentRequest invoiceAttachmentRequest,
                              ISettingsService settingsService,
                              IInterventionTypeService interventionTypeService,
                              IInvoiceItemService invoiceItemService,
                              IUserService userService,
                              IUserMessageManager userMessageManager)
        {
            _invoiceCache = invoiceCache;
            _invoiceItemCache = invoiceItemCache;
            _invoiceAttachmentCache = invoiceAttachmentCache;
            _invoiceRequest = invoiceRequest;
            _invoiceItemRequest = invoiceItemRequest;
            _settingsService = settingsService;
            _interventionTypeService = interventionTypeService;
            _invoiceItemService = invoiceItemService;
            _userService = userService;
            _invoiceAttachmentRequest = invoiceAttachmentRequest;
            _userMessageManager = userMessageManager;
        }

        public async Task<IEither<string, IInvoice>> Get(Guid invoiceId)
        {
            // BuildInvoice is passed as the converter, so a cached record with a malformed Id
            // makes Guid.Parse throw here instead of returning Left.
            var invoice = await _invoiceCache.Get(invoiceId, i => BuildInvoice(i)).ConfigureAwait(false);
            // A null from the cache means no entry for this id; the caller gets the localized
            // message as Left.
            if (invoice == null)
                return Either.Left<string, IInvoice>(AppResources.UnableGetInvoice);

            return Either.Right<string, IInvoice>(invoice);
        }

        public async Task<IEither<string, bool>> GetValidateAvailable(Guid invoiceId)
        {
            var serverUri = await _settingsService.GetServerUri().ConfigureAwait(false);
            // One server call returns the invoice, its items, its attachments and the validation
            // flag together.
            var invoiceResult = await _invoiceRequest.GetValidateAvailable(serverUri, invoiceId);
            if (invoiceResult.IsRight)
            {
                var invoice = BuildInvoice(invoiceResult.R.Invoice);
                // The invoice is built before caching so a malformed record fails before any cache
                // write happens.
                await _invoiceCache.Insert(invoice.ToRaw()).ConfigureAwait(false);

                // Existing cached items are cleared first so items the server no longer returns do
                // not linger; an empty server list leaves the invoice with no cached items.
                await _invoiceItemCache.RemoveAll(invoiceId);
                
                if (invoiceResult.R.Items.Any())
                {
                    await _invoiceItemCache.Insert(invoiceResult.R.Items.Select(i => i.ToRaw()));
                }

                // Attachments follow the same clear-then-insert order as items.
                await _invoiceAttachmentCache.RemoveAll(invoiceId);
                
                if (invoiceResult.R.Attachments.Any())
                {
                    await _invoiceAttachmentCache.Insert(invoiceResult.R.Attachments.Select(a => a.ToRaw()));
                }
                
                // The returned bool is the server's AllItemsValidated flag, not whether the
                // refresh succeeded; on a failed request the caches are left untouched.
                return Either.Right<string, bool>(invoiceResult.R.AllItemsValidated);
            }

            return Either.Left<string, bool>(AppResources.UnableCheckDocumentCanValidated);
        }
        
        public async Task<IEither<string, IInvoice>> GetByInterventionId(Guid interventionId, bool fromCache)
        {
            // The cache path never contacts the server.
            if (fromCache)
            {
                var sInterventionId = interventionId.ToString();
                // Ids are stored as strings, so the Guid is compared in its ToString form;
                // invoices with status "archived" are skipped and the first remaining match wins.
                var invoice = (await _invoiceCache.Select(e => e.InterventionId == sInterventionId && e.Status != "archived", e => BuildInvoice(e))
                                                  .ConfigureAwait(false)).FirstOrDefault();
                
                if (invoice == null)
                    return Either.Left<string, IInvoice>(AppResources.UnableGetInvoice);

                return Either.Right<string, IInvoice>(invoice);
            }
            
            var serverUri = await _settingsService.GetServerUri().ConfigureAwait(false);
            var invoiceResult = await _invoiceRequest.GetFromIntervention(serverUri, interventionId).ConfigureAwait(false);
            if (invoiceResult.IsRight)
            {
                var invoice = BuildInvoice(invoiceResult.R);
                // The invoice is cached as soon as it arrives, before items and attachments are
                // requested.
                await _invoiceCache.Insert(invoice.ToRaw()).ConfigureAwait(false);

                var itemsResult = await _invoiceItemRequest.Get(serverUri, invoice.Id).ConfigureAwait(false);
                // If the items request fails, the previously cached items stay as they were and
                // the method still returns the invoice as Right.
                if (itemsResult.IsRight)
                {
                    await _invoiceItemCache.RemoveAll(invoice.Id);

                    if (itemsResult.R.Items.Any())
                    {
                        await _invoiceItemCache.Insert(itemsResult.R.Items.Select(i => i.ToRaw())).ConfigureAwait(false);
                    }
                }

                var attachmentResult = await _invoiceAttachmentRequest.Get(serverUri, invoice.Id).ConfigureAwait(false);
                // The same applies to attachments: a failure here keeps the old cached attachments
                // without failing the whole call.
                if (attachmentResult.IsRight)
                {
                    await _invoiceAttachmentCache.RemoveAll(invoice.Id);
                    
                    if (attachmentResult.R.Attachments.Any())
                    {
                        await _invoiceAttachmentCache.Insert(attachmentResult.R.Attachments.Select(a => a.ToRaw())).ConfigureAwait(false);
                    }
                }
                
                return Either.Right<string, IInvoice>(invoice);
            }

            return Either.Left<string, IInvoice>(AppResources.UnableGetInvoice);
        }

        public async Task<IRight<Stream>> DownloadPdf(Guid invoiceId)
        {
            var serverUri = await _settingsService.GetServerUri().ConfigureAwait(false);
            var pdfResult = await _invoiceRequest.DownloadPdf(serverUri, invoiceId).ConfigureAwait(false);
            if (pdfResult.IsLeft)
                return Either.Left<Stream>();

            var stream = pdfResult.R;
            // A stream that is null or is Stream.Null counts as a failed download, so callers only
            // ever get a real stream in Right.
            if (stream == null || stream == Stream.Null)
                return Either.Left<Stream>();

            return Either.Right(stream);
        }

        public async Task<bool> BecomesInProgress(IInvoice invoice)
        {
            // The server is updated first; a false result leaves the cache and the caller's
            // invoice as they were.
            var result = await UpdateStatus(invoice, InvoiceStatusEnum.InProgress).ConfigureAwait(false);
            if (result)
            {
                // The cache update runs on invoice.Clone() rather than on invoice itself, because
                // UpdateInvoiceStatusInCache calls UpdateStatus on whatever it is given.
                await UpdateInvoiceStatusInCache(invoice.Clone(), InvoiceStatusEnum.InProgress).ConfigureAwait(false);
            }

            return result;
        }

        public async Task<bool> BecomesWaitingForPayment(IInvoice invoice)
        {
            // Same server-then-cache order as BecomesInProgress, for the WaitingForPayment status.
            var result = await UpdateStatus(invoice, InvoiceStatusEnum.WaitingForPayment).ConfigureAwait(false);
            if (result)
            {
                await UpdateInvoiceStatusInCache(invoice.Clone(), InvoiceStatusEnum.WaitingForPayment).ConfigureAwait(false);
            }

            return result;
        }

        public async Task<bool> BecomesPaid(IInvoice invoice, InvoicePaymentMethodEnum paymentMethod)
        {
            // Only the payment method is sent to the server here; no status request is made, and
            // Paid is set in the cache alone.
            var result = await SetPaymentMethod(invoice, paymentMethod).ConfigureAwait(false);
            if (result)
            {
                // The caller's own invoice is passed, so its status becomes Paid in memory. It is
                // written to the cache a second time, after SetPaymentMethod has already stored it
                // with the new payment method.
                await UpdateInvoiceStatusInCache(invoice, InvoiceStatusEnum.Paid).ConfigureAwait(false);
            }

            return result;
        }

        public async Task<bool> ValidateByCompany(IInvoice invoice, IList<IInvoiceItem> items, DateTime validateAt, Guid userId, bool ignoreMultiRepairmenPrerequisites, bool onlineOnly)
        {
            // Only an InProgress invoice is sent for validation. One already at ToSend returns
            // true without a request, so repeating the call is harmless, and any other status
            // returns false.
            if (invoice.Status != InvoiceStatusEnum.InProgress)
                return invoice.Status == InvoiceStatusEnum.ToSend;
            
            var serverUri = await _settingsService.GetServerUri().ConfigureAwait(false);
            var result = await _invoiceRequest.ValidateByCompany(serverUri, invoice.Id, invoice.InterventionId, validateAt, userId, ignoreMultiRepairmenPrerequisites, onlineOnly).ConfigureAwait(false);
            if (result)
            {
                // The caller's invoice is moved to ToSend in place, and then it and the supplied
                // items are written to the cache. The items are cached exactly as passed in, not
                // re-read from the server.
                invoice.UpdateStatus(InvoiceStatusEnum.ToSend);
                await _invoiceCache.Insert(invoice.ToRaw()).ConfigureAwait(false);
                await _invoiceItemCache.Insert(items.Select(i => i.ToRaw()).ToList()).ConfigureAwait(false);
            }

            return result;
        }
        
        public async Task<bool> ValidateByClient(IInvoice invoice, IList<IInvoiceItem> items, DateTime validateAt, Stream signature, string signedBy, bool ignoreMultiRepairmenPrerequisites, bool onlineOnly)
        {
            // Same guard as ValidateByCompany: an invoice at ToSend returns true, and anything
            // other than InProgress returns false.
            if (invoice.Status != InvoiceStatusEnum.InProgress)
                return invoice.Status == InvoiceStatusEnum.ToSend;

            var serverUri = await _settingsService.GetServerUri().ConfigureAwait(false);
            var result = await _invoiceRequest.ValidateByClient(serverUri, invoice.Id, invoice.InterventionId, validateAt, signature, signedBy, ignoreMultiRepairmenPrerequisites, onlineOnly).ConfigureAwait(false);
            if (result)
            {
                // On success the status change and cache writes mirror ValidateByCompany.
                invoice.UpdateStatus(InvoiceStatusEnum.ToSend);
                await _invoiceCache.Insert(invoice.ToRaw()).ConfigureAwait(false);
                await _invoiceItemCache.Insert(items.Select(i => i.ToRaw()).ToList()).ConfigureAwait(false);
            }

            return result;
        }

        public async Task<bool> GeneratePdf(Guid invoiceId)
        {
            var serverUri = await _settingsService.GetServerUri().ConfigureAwait(false);
            var pdfResult = await _invoiceRequest.GeneratePdf(serverUri, invoiceId).ConfigureAwait(false);
            // The server's bool is returned as is; nothing is cached.
            return pdfResult;
        }

        /* TOOLS METHODS */
        private async Task<Guid?> InternalCreate(Guid invoiceId, Guid interventionId, DateTime creationDate, InvoiceTypeEnum type)
        {
            try
            {
                // A locally taken id is never sent to the server. The method calls itself with a
                // fresh Guid and keeps doing so until it finds one absent from the cache.
                var localExist = (await _invoiceCache.IsExist(invoiceId).ConfigureAwait(false));
                if (localExist)
                {
                    return await InternalCreate(Guid.NewGuid(), interventionId, creationDate, type).ConfigureAwait(false);
                }
                
                var serverUri = await _settingsService.GetServerUri().ConfigureAwait(false);
                var invoiceToCreate = new InvoiceForInterventionToCreate(invoiceId, creationDate, interventionId, type);
                var result = await _invoiceRequest.NewForIntervention(serverUri, invoiceToCreate).ConfigureAwait(false);
                switch (result.Item1)
                {
                    case RequestResultEnum.Success:
                        // The record sent to the server is the one cached, and the id given (or
                        // generated) is returned.
                        await _invoiceCache.Insert(invoiceToCreate.ToRaw()).ConfigureAwait(false);
                        return invoiceId;
                    case RequestResultEnum.Conflict:
                        // A conflict means the server already holds an invoice. Its copy is
                        // adopted only when the response is Right and both its Id and
                        // InterventionId parse as Guids.
                        if (result.Item2.IsRight 
                            && Guid.TryParse(result.Item2.R.Id, out Guid newInvoiceId)
                            && Guid.TryParse(result.Item2.R.InterventionId, out Guid _))
                        {
                            // Data cached under both the attempted id and the server's id is wiped
                            // before the server's invoice, items and attachments are inserted, so
                            // nothing stale survives under either id.
                            await _invoiceCache.Remove(invoiceId);
                            await _invoiceItemCache.RemoveAll(invoiceId);
                            await _invoiceAttachmentCache.RemoveAll(invoiceId);
                            
                            await _invoiceCache.Remove(newInvoiceId);
                            await _invoiceItemCache.RemoveAll(newInvoiceId);
                            await _invoiceAttachmentCache.RemoveAll(newInvoiceId);
                            
                            await _invoiceCache.Insert(InvoiceForInterventionToCreate.FromConflict(result.Item2.R).ToRaw());
                            await _invoiceItemCache.Insert(result.Item2.R.Items.Select(i => i.ToRaw(result.Item2.R.Id)));
                            await _invoiceAttachmentCache.Insert(result.Item2.R.Attachments.Select(a => a.ToRaw(result.Item2.R.Id)));
                            return newInvoiceId;
                        }
                        
                        // If the conflict response cannot be used, the invoice is fetched from the
                        // server by intervention. That call also refreshes the caches, and its id
                        // is returned only when the fetched invoice has an InterventionId.
                        var existResult = await GetByInterventionId(interventionId, false).ConfigureAwait(false);
                        if (existResult.IsRight)
                        {
                            if (existResult.R.InterventionId != null)
                            {
                                return existResult.R.Id;
                            }
                        }
                        
                        return null;
                    default:
                        // Any result other than Success or Conflict yields null, and so does any
                        // exception thrown anywhere in the method, including from the caches.
                        return null;
                }
            }
            catch
            {
                return null;
            }
        }
        private async Task<bool> SetPaymentMethod(IInvoice invoice, InvoicePaymentMethodEnum paymentMethod)
        {
            // The server is updated first, and the cached payment method changes only when the
            // server accepts.
            var result = await UpdatePaymentMethod(invoice, paymentMethod).ConfigureAwait(false);
            if (result)
            {
                await UpdateInvoicePaymentMethodInCache(invoice, paymentMethod).ConfigureAwait(false);
            }

            return result;
        }
        private async Task<bool> UpdateStatus(IInvoice invoice, InvoiceStatusEnum newStatus)
        {
            var serverUri = await _settingsService.GetServerUri().ConfigureAwait(false);
            // Sends the status to the server only and leaves the cache alone; callers write the
            // cache themselves after a true result.
            return await _invoiceRequest.UpdateStatus(serverUri, invoice.Id, newStatus).ConfigureAwait(false);
        }
        private async Task UpdateInvoiceStatusInCache(IInvoice invoice, InvoiceStatusEnum status)
        {
            // The given instance is modified before being written, so callers choose whether to
            // pass their own object or a clone.
            invoice.UpdateStatus(status);
            await _invoiceCache.Insert(invoice.ToRaw()).ConfigureAwait(false);
        }
        private async Task<bool> UpdatePaymentMethod(IInvoice invoice, InvoicePaymentMethodEnum paymentMethod)
        {
            var serverUri = await _settingsService.GetServerUri().ConfigureAwait(false);
            return await _invoiceRequest.UpdatePaymentMethod(serverUri, invoice.Id, paymentMethod).ConfigureAwait(false);
        }
        private async Task UpdateInvoicePaymentMethodInCache(IInvoice invoice, InvoicePaymentMethodEnum paymentMethod)
        {
            // The caller's invoice takes the new payment method in memory as well as in the cache.
            invoice.UpdatePaymentMethod(paymentMethod);
            await _invoiceCache.Insert(invoice.ToRaw()).ConfigureAwait(false);
        }
        private IInvoice BuildInvoice(Model.Invoice.Raw.InvoiceRaw invoice)
        {
            // Id must be a valid Guid string, or Guid.Parse throws and the caller's operation
            // fails.
            var id = Guid.Parse(invoice.Id);
            // An empty or null CustomerId or InterventionId becomes null rather than a parse
            // error, but a non-empty invalid one still throws.
            var customerId = !invoice.CustomerId.IsNullOrEmpty() ? Guid.Parse(invoice.CustomerId) : (Guid?)null;
            var interventionId = !invoice.InterventionId.IsNullOrEmpty() ? Guid.Parse(invoice.InterventionId) : (Guid?)null;
            var type = InvoiceTypeHelper.ToEnum(invoice.Type);
            var status = InvoiceStatusHelper.ToEnum(invoice.Status);
            var paymentMethod = InvoicePaymentMethodHelper.ToEnum(invoice.PaymentMethod);
            // Each date keeps only its DateTime part; ArchiveDate and ReopenDate stay null when
            // absent.
            var creationDate = invoice.CreationDate.DateTime;
            var invoiceNumber = invoice.InvoiceNumber.TryTrim();
            var comment = invoice.Comment.TryTrim();
            var archiveDate = invoice.ArchiveDate != null ? (DateTime?)invoice.ArchiveDate.Value.DateTime : null;
            var reopenDate = invoice.ReopenDate != null ? (DateTime?)invoice.ReopenDate.Value.DateTime : null;
            
            return new InvoiceModel(id, creationDate, customerId, interventionId, type, status, invoiceNumber, comment, paymentMethod, archiveDate, reopenDate);
        }
    }
}
