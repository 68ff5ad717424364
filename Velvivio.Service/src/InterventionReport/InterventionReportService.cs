/*
 * Manages intervention reports by pairing server requests with local caches for reports, their
 * items and their attachments. A read either answers from the cache or fetches from the server;
 * after a fetch, the cached items and attachments of that report are replaced with the server's
 * copy. Creating a report registers it on the server first, then adds default travel and labor
 * lines. Transferring to an invoice prices each line from the catalogue services, copies
 * attachment files and posts the invoice; the invoice caches are written only after the server
 * accepts it. On a conflict, the server's existing document is adopted into the cache in place of
 * the local one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Velvivio.DataSource;
using Velvivio.DataSource.Cache.Invoice;
using Velvivio.DataSource.Cache.Invoice.Attachment;
using Velvivio.DataSource.Cache.InterventionReport;
using Velvivio.DataSource.Cache.InterventionReport.Attachment;
using Velvivio.DataSource.InterventionReport;
using Velvivio.DataSource.InterventionReport.Attachment;
using Velvivio.Model.Appointment;
using Velvivio.Model.Appointment.Status;
using Velvivio.Model.Intervention;
using Velvivio.Model.Intervention.Type;
using Velvivio.Model.InterventionReport;
using Velvivio.Model.InterventionReport.Attachment;
using Velvivio.Model.InterventionReport.Attachment.Json;
using Velvivio.Model.InterventionReport.Item;
using Velvivio.Model.InterventionReport.Item.Json;
using Velvivio.Model.InterventionReport.ItemType;
using Velvivio.Model.InterventionReport.Raw;
using Velvivio.Model.Invoice;
using Velvivio.Model.Invoice.Attachment;
using Velvivio.Model.Invoice.Item;
using Velvivio.Model.Invoice.ItemType;
using Velvivio.Model.Invoice.Json;
using Velvivio.Model.Invoice.PaymentMethod;
using Velvivio.Model.Invoice.Status;
using Velvivio.Model.Invoice.Type;
using Velvivio.Model.LaborPrice;
using Velvivio.Model.Part;
using Velvivio.Model.ServiceDelivery;
using Velvivio.Model.Travel;
using Velvivio.Model.User;
using Velvivio.Model.UserSummary;
using Velvivio.Model.Validator;
using Velvivio.Resource;
using Velvivio.Service.Intervention;
using Velvivio.Service.Invoice;
using Velvivio.Service.Invoice.Attachment;
using Velvivio.Service.InterventionReport.Attachment;
using Velvivio.Service.InterventionType;
using Velvivio.Service.LaborPrice;
using Velvivio.Service.Part;
using Velvivio.Service.ServiceDelivery;
using Velvivio.Service.Settings;
using Velvivio.Service.Travel;
using Velvivio.Service.User;
using Velvivio.Toolkit;
using Velvivio.Toolkit.Environment;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.Helper;
using Velvivio.Toolkit.UserMessage;

namespace Velvivio.Service.InterventionReport
{
    public class InterventionReportService : IInterventionReportService
    {
        private readonly IInterventionService _interventionService;

        /// <summary>
        /// Each kind of data (report, item, attachment) has a cache and a server request. Methods
        /// that talk to the server write what they receive back into the matching cache.
        /// </summary>
        private readonly IInterventionReportCache _interventionReportCache;
        private readonly IInterventionReportItemCache _interventionReportItemCache;
        private readonly IInterventionReportAttachmentCache _interventionReportAttachmentCache;
        private readonly IInterventionReportRequest _interventionReportRequest;
        private readonly IInterventionReportItemRequest _interventionReportItemRequest;
        private readonly IInterventionReportAttachmentRequest _interventionReportAttachmentRequest;

        private readonly IInvoiceCache _invoiceCache;
        private readonly IInvoiceAttachmentCache _invoiceAttachmentCache;
        private readonly IInvoiceItemCache _invoiceItemCache;
        private readonly IInvoiceAttachmentService _invoiceAttachmentService;
        private readonly IInvoiceService _invoiceService;

        private readonly IInterventionTypeService _interventionTypeService;
        private readonly ISettingsService _settingsService;
        private readonly IInterventionReportItemService _interventionReportItemService;
        private readonly IInterventionReportAttachmentService _interventionReportAttachmentService;
        private readonly IPartService _partService;
        private readonly ILaborPriceService _laborPriceService;
        private readonly ITravelPackageService _travelPackageService;
        private readonly IServiceDeliveryService _serviceDeliveryService;
        private readonly IUserService _userService;
        private readonly IUserMessageManager _userMessageManager;
        private readonly IEnvironment _environment;

        public InterventionReportService(
            IInterventionService interventionService,
            IInterventionReportCache interventionReportCache,
            IInterventionReportItemCache interventionReportItemCache,
            IInterventionReportAttachmentCache interventionReportAttachmentCache,
            IInterventionReportRequest interventionReportRequest,
            IInterventionReportItemRequest interventionReportItemRequest,
            IInterventionReportAttachmentRequest interventionReportAttachmentRequest,
            IInvoiceCache invoiceCache,
            IInvoiceAttachmentCache invoiceAttachmentCache,
            IInvoiceItemCache invoiceItemCache,
            IInvoiceAttachmentService invoiceAttachmentService,
            IInvoiceService invoiceService,
            IInterventionTypeService interventionTypeService,
            ISettingsService settingsService,
            IInterventionReportItemService interventionReportItemService,
            IInterventionReportAttachmentService interventionReportAttachmentService,
            IPartService partService,
            ILaborPriceService laborPriceService,
            ITravelPackageService travelPackageService,
            IServiceDeliveryService serviceDeliveryService,
            IUserService userService,
            IUserMessageManager userMessageManager,
            IEnvironment environment)
        {
            _interventionService = interventionService;
            _interventionReportCache = interventionReportCache;
            _interventionReportItemCache = interventionReportItemCache;
            _interventionReportAttachmentCache = interventionReportAttachmentCache;
            _interventionReportRequest = interventionReportRequest;
            _interventionReportItemRequest = interventionReportItemRequest;
            _interventionReportAttachmentRequest = interventionReportAttachmentRequest;
            _invoiceCache = invoiceCache;
            _invoiceAttachmentCache = invoiceAttachmentCache;
            _invoiceItemCache = invoiceItemCache;
            _invoiceAttachmentService = invoiceAttachmentService;
            _invoiceService = invoiceService;
            _interventionTypeService = interventionTypeService;
            _settingsService = settingsService;
            _interventionReportItemService = interventionReportItemService;
            _interventionReportAttachmentService = interventionReportAttachmentService;
            _partService = partService;
            _laborPriceService = laborPriceService;
            _travelPackageService = travelPackageService;
            _serviceDeliveryService = serviceDeliveryService;
            _userService = userService;
            _userMessageManager = userMessageManager;
            _environment = environment;
        }

        public async Task<IEither<string, IInterventionReport>> Get(Guid interventionReportId)
        {
            // BuildInterventionReport is passed as the mapper from the cached raw row to the
            // model. A null result is reported as the Left error message rather than thrown.
            var interventionReport = await _interventionReportCache.Get(interventionReportId, BuildInterventionReport).ConfigureAwait(false);
            return interventionReport == null
                ? Either.Left<string, IInterventionReport>(AppResources.UnableGetInterventionReport)
                : Either.Right<string, IInterventionReport>(interventionReport);
        }

        public async Task<IEither<string, bool>> GetValidateAvailable(Guid interventionReportId)
        {
            var serverUri = await _settingsService.GetServerUri().ConfigureAwait(false);
            // The server's reply carries the report, its items, its attachments and an
            // AllItemsValidated flag. All of them are copied into the cache before the flag is
            // returned.
            var result = await _interventionReportRequest.GetValidateAvailable(serverUri, interventionReportId);
            if (result.IsRight)
            {
                var interventionReport = BuildInterventionReport(result.R.InterventionReport);
                await _interventionReportCache.Insert(interventionReport.ToRaw()).ConfigureAwait(false);

                // Items are cleared before the insert so that lines deleted on the server also
                // disappear locally. The insert is skipped when the server sends no items.
                await _interventionReportItemCache.RemoveAll(interventionReportId);
                if (result.R.Items.Any())
                {
                    await _interventionReportItemCache.Insert(result.R.Items.Select(i => i.ToRaw()));
                }

                await _interventionReportAttachmentCache.RemoveAll(interventionReportId);
                if (result.R.Attachments.Any())
                {
                    await _interventionReportAttachmentCache.Insert(result.R.Attachments.Select(a => a.ToRaw()));
                }
                // The Right value is whether every item is validated, not whether the call
                // succeeded. A successful check can still return false.
                return Either.Right<string, bool>(result.R.AllItemsValidated);
            }
            return Either.Left<string, bool>(AppResources.UnableCheckDocumentCanValidated);
        }

        public async Task<IEither<string, IInterventionReport>> GetByInterventionId(Guid interventionId, bool fromCache)
        {
            // The cache path compares the intervention id as a string because raw rows store ids
            // as strings. Archived reports are excluded and the first match wins. There is no
            // fallback to the server when nothing is cached.
            if (fromCache)
            {
                var sInterventionId = interventionId.ToString();
                var reportCached = (await _interventionReportCache.Select(e => e.InterventionId == sInterventionId && e.ArchiveDate == null, BuildInterventionReport).ConfigureAwait(false))
                    .FirstOrDefault();
                return reportCached == null
                    ? Either.Left<string, IInterventionReport>(AppResources.UnableGetInterventionReport)
                    : Either.Right<string, IInterventionReport>(reportCached);
            }

            var serverUri = await _settingsService.GetServerUri().ConfigureAwait(false);
            // The server path fetches the report, then its items and its attachments in separate
            // requests, caching each one as it arrives.
            var result = await _interventionReportRequest.GetFromIntervention(serverUri, interventionId).ConfigureAwait(false);
            if (result.IsRight)
            {
                var report = BuildInterventionReport(result.R);
                await _interventionReportCache.Insert(report.ToRaw()).ConfigureAwait(false);
                var itemsResult = await _interventionReportItemRequest.Get(serverUri, report.Id).ConfigureAwait(false);
                // If the item request fails, the cached items stay as they were and the method
                // still succeeds. Attachments are handled the same way below.
                if (itemsResult.IsRight)
                {
                    await _interventionReportItemCache.RemoveAll(report.Id);
                    if (itemsResult.R.Items.Any())
                    {
                        await _interventionReportItemCache.Insert(itemsResult.R.Items.Select(i => i.ToRaw()));
                    }
                }

                var attachmentsResult = await _interventionReportAttachmentRequest.Get(serverUri, report.Id).ConfigureAwait(false);
                if (attachmentsResult.IsRight)
                {
                    await _interventionReportAttachmentCache.RemoveAll(report.Id);
                    if (attachmentsResult.R.Attachments.Any())
                    {
                        await _interventionReportAttachmentCache.Insert(attachmentsResult.R.Attachments.Select(a => a.ToRaw()));
                    }
                }
                return Either.Right<string, IInterventionReport>(report);
            }
            return Either.Left<string, IInterventionReport>(AppResources.UnableGetInterventionReport);
        }

        public async Task<IRight<Stream>> DownloadPdf(Guid interventionReportId)
        {
            var serverUri = await _settingsService.GetServerUri().ConfigureAwait(false);
            var result = await _interventionReportRequest.DownloadPdf(serverUri, interventionReportId).ConfigureAwait(false);
            // Both a failed request and an empty body are turned into the same valueless Left, so
            // callers cannot tell the two apart.
            if (result.IsLeft)
            {
                return Either.Left<Stream>();
            }
            var stream = result.R;
            if (stream == null || stream == Stream.Null)
            {
                return Either.Left<Stream>();
            }
            return Either.Right<Stream>(stream);
        }

        public async Task<IRight<Guid>> Create(IIntervention intervention, IUser connectedUser)
        {
            // This id is only a proposal. InternalCreate may return a different id (after a local
            // collision or a server conflict), so the code after it uses reportResult.Value.
            var interventionReportId = Guid.NewGuid();
            var creationDate = DateTime.Now;

            var reportResult = await InternalCreate(interventionReportId, intervention.Id, creationDate).ConfigureAwait(false);
            if (!reportResult.HasValue)
            {
                return Either.Left<Guid>();
            }

            var techincians = await _userService.GetTechnicians().ConfigureAwait(false);

            // Only validated appointments with an assigned repairman count, grouped per repairman.
            // Repairmen missing from the technician list still get lines, without creator or
            // validator.
            var appointmentsByRepairmen = intervention.Appointments.Where(a => a.Status == AppointmentStatusEnum.Ended && a.RepairmanId.HasValue)
                .GroupBy(a => a.RepairmanId.Value)
                .ToList();

            var interventionTypes = await _interventionTypeService.Get().ConfigureAwait(false);
            // The intervention type is matched by name. It is null when no configured type has
            // that name, and it is passed on as null to the default line builders.
            var interventionType = interventionTypes.FirstOrDefault(x => x.Name == intervention.Type.Name);

            // Lines get no creator when no user is connected.
            var creator = connectedUser == null ? null : new UserSummary(connectedUser);

            // The travel lines come first, then the labor lines. If either fails, the report
            // already created stays, but the caller gets a failure.
            var isSuccess = await _interventionReportItemService.AddDefaultTravelPackageItems(reportResult.Value, techincians, appointmentsByRepairmen, intervention, interventionType, creator).ConfigureAwait(false);
            if (isSuccess)
            {
                isSuccess = await _interventionReportItemService.AddDefaultLaborPriceItems(reportResult.Value, techincians, appointmentsByRepairmen, intervention, interventionType, creator).ConfigureAwait(false);
                if (isSuccess)
                {
                    return Either.Right<Guid>(reportResult.Value);
                }
            }
            return Either.Left<Guid>();
        }

        public async Task<IRight<Guid>> TransferToInvoice(IInterventionReport interventionReport, IUser user)
        {
            var itemsToTransfer = new List<IInvoiceItem>();
            var attachmentsToTransfer = new List<IInvoiceAttachmentInfo>();
            var invoiceId = Guid.NewGuid();

            IInterventionType interventionType = null;
            var generalSettings = await _settingsService.GetGeneral().ConfigureAwait(false);
            // The default tax rate is the highest configured rate; for rates 5.5, 10 and 20 it is
            // 20. It is 0 when the general settings cannot be read.
            float defaultTaxRate = generalSettings.IsRight ? generalSettings.R.TaxRates.Max() : 0f;
            var interventionTypes = await _interventionTypeService.Get();

            IValidatorSummary validator = user == null ? null : new ValidatorSummary(DateTime.Now, user);

            // The intervention is only needed for its type. If it cannot be read, interventionType
            // stays null and the VAT lookups below get null.
            var intervention = await _interventionService.Get(interventionReport.InterventionId, true);
            if (intervention.IsRight)
            {
                interventionType = interventionTypes.FirstOrDefault(x => x.Name == intervention.R.Type.Name);
            }

            var items = await _interventionReportItemService.Get(interventionReport.Id).ConfigureAwait(false);
            // Each report item becomes exactly one invoice line. The line keeps the item's id,
            // line number, designation, quantity, creator and modifier under the new invoice id.
            foreach (var item in items)
            {
                // The price stays 0 when the item has no catalogue link or the catalogue lookup
                // fails.
                float unitPrice = 0;
                float taxRate = defaultTaxRate;

                InvoiceItemType itemType;
                // For priced types, the tax rate is first resolved from the intervention type with
                // the default rate as the fallback. When the catalogue entry is found, it is
                // resolved again with that entry's own VAT as the fallback.
                switch (item.Type.ItemType)
                {
                    // Parts take their public price, but their tax rate is never re-resolved with
                    // a part-specific VAT, unlike the other priced types.
                    case InterventionReportItemTypeEnum.Part:
                        itemType = new InvoiceItemType(InvoiceItemTypeEnum.Part, item.Type.ItemTypeAssocId);
                        taxRate = InvoiceItemService.GetVatByInterventionType(interventionType, InvoiceItemTypeEnum.Part, defaultTaxRate);
                        if (itemType.ItemTypeAssocId.HasValue)
                        {
                            var partResult = await _partService.Get(itemType.ItemTypeAssocId.Value).ConfigureAwait(false);
                            if (partResult.IsRight)
                            {
                                unitPrice = partResult.R.PublicPrice;
                            }
                        }
                        break;

                    case InterventionReportItemTypeEnum.LaborPrice:
                        itemType = new InvoiceItemType(InvoiceItemTypeEnum.LaborPrice, item.Type.ItemTypeAssocId);
                        taxRate = InvoiceItemService.GetVatByInterventionType(interventionType, InvoiceItemTypeEnum.LaborPrice, defaultTaxRate);
                        if (itemType.ItemTypeAssocId.HasValue)
                        {
                            var laborPriceResult = await _laborPriceService.Get(itemType.ItemTypeAssocId.Value).ConfigureAwait(false);
                            if (laborPriceResult.IsRight)
                            {
                                unitPrice = laborPriceResult.R.Price;
                                taxRate = InvoiceItemService.GetVatByInterventionType(interventionType, InvoiceItemTypeEnum.LaborPrice, laborPriceResult.R.Vat);
                            }
                        }
                        break;

                    case InterventionReportItemTypeEnum.TravelPackage:
                        itemType = new InvoiceItemType(InvoiceItemTypeEnum.TravelPackage, item.Type.ItemTypeAssocId);
                        taxRate = InvoiceItemService.GetVatByInterventionType(interventionType, InvoiceItemTypeEnum.TravelPackage, defaultTaxRate);
                        if (itemType.ItemTypeAssocId.HasValue)
                        {
                            var travelPackageResult = await _travelPackageService.Get(itemType.ItemTypeAssocId.Value).ConfigureAwait(false);
                            if (travelPackageResult.IsRight)
                            {
                                unitPrice = travelPackageResult.R.Price;
                                taxRate = InvoiceItemService.GetVatByInterventionType(interventionType, InvoiceItemTypeEnum.TravelPackage, travelPackageResult.R.Vat);
                            }
                        }
                        break;

                    case InterventionReportItemTypeEnum.ServiceDelivery:
                        itemType = new InvoiceItemType(InvoiceItemTypeEnum.ServiceDelivery, item.Type.ItemTypeAssocId);
                        taxRate = InvoiceItemService.GetVatByInterventionType(interventionType, InvoiceItemTypeEnum.ServiceDelivery, defaultTaxRate);
                        if (itemType.ItemTypeAssocId.HasValue)
                        {
                            var serviceDeliveryResult = await _serviceDeliveryService.Get(itemType.ItemTypeAssocId.Value).ConfigureAwait(false);
                            if (serviceDeliveryResult.IsRight)
                            {
                                unitPrice = serviceDeliveryResult.R.Price;
                                taxRate = InvoiceItemService.GetVatByInterventionType(interventionType, InvoiceItemTypeEnum.ServiceDelivery, serviceDeliveryResult.R.Vat);
                            }
                        }
                        break;

                    // Comment lines carry no price and a zero tax rate.
                    case InterventionReportItemTypeEnum.Comment:
                        itemType = new InvoiceItemType(InvoiceItemTypeEnum.Comment, item.Type.ItemTypeAssocId);
                        taxRate = 0;
                        break;

                    default:
                        // Unknown item types keep the default tax rate and a zero price.
                        itemType = new InvoiceItemType(InvoiceItemTypeEnum.Unknown, item.Type.ItemTypeAssocId);
                        break;
                }
                // The same validator, stamped with the transfer time, is set on every line. It is
                // null when no user is given.
                itemsToTransfer.Add(new InvoiceItem(item.Id, invoiceId, item.LineNumber, itemType, item.Designation, item.Quantity, unitPrice, taxRate, item.Creator, item.Modifier, validator));
            }

            // The attachment metadata is moved to the new invoice id. The file itself is copied
            // only if it exists locally, so a missing file still leaves its metadata in the
            // transfer.
            foreach (var interventionReportAttachment in await _interventionReportAttachmentService.Get(interventionReport.Id).ConfigureAwait(false))
            {
                var attachment = new InvoiceAttachmentInfo(
                    interventionReportAttachment.AttachmentId,
                    invoiceId,
                    interventionReportAttachment.Name,
                    interventionReportAttachment.FileExtension,
                    interventionReportAttachment.DisplayType,
                    interventionReportAttachment.IsAddedInAppendix);
                attachmentsToTransfer.Add(attachment);

                var irAttachmentFileInfo = _interventionReportAttachmentService.GetFileInfo(interventionReportAttachment);
                if (irAttachmentFileInfo.Exists)
                {
                    var iAttachmentFileInfo = _invoiceAttachmentService.GetFileInfo(attachment);
                    // The invoice attachment folder is created first because copying a file into a
                    // directory that does not exist fails. The copy then overwrites any existing
                    // file of the same name.
                    if (!IOHelper.IsDirectoryExists(iAttachmentFileInfo.DirectoryName))
                    {
                        IOHelper.CreateDirectory(iAttachmentFileInfo.DirectoryName);
                    }
                    irAttachmentFileInfo.CopyTo(iAttachmentFileInfo.FullName, true);
                }
            }

            // The invoice is created as a regular invoice, still being updated, unpaid, and
            // dated now.
            var t = new InterventionReportToTransfer(
                interventionReport.Id,
                invoiceId,
                interventionReport.InterventionId,
                DateTime.Now,
                InvoiceTypeEnum.Classic,
                InvoiceStatusEnum.InProgress,
                interventionReport.Comment,
                InvoicePaymentMethodEnum.Unpaid,
                itemsToTransfer,
                attachmentsToTransfer);
            // The result is a pair: a status, and for conflicts the server's existing invoice.
            var serverUri = await _settingsService.GetServerUri().ConfigureAwait(false);
            var result = await _interventionReportRequest.TransferToInvoice(serverUri, t).ConfigureAwait(false);
            switch (result.Item1)
            {
                case RequestResultEnum.Success:
                    // The invoice, its lines and its attachments reach the local caches only after
                    // the server has accepted the transfer.
                    await _invoiceCache.Insert(t.ToRaw()).ConfigureAwait(false);
                    foreach (var item in t.Items)
                    {
                        await _invoiceItemCache.Insert(item.ToRaw()).ConfigureAwait(false);
                    }

                    foreach (var attachment in t.Attachments)
                    {
                        await _invoiceAttachmentCache.Insert(attachment.ToRaw()).ConfigureAwait(false);
                    }
                    return Either.Right<Guid>(invoiceId);

                case RequestResultEnum.Conflict:
                    // On a conflict the server already holds an invoice for this intervention. The
                    // files copied above under the new invoice id and any cached rows for that id
                    // are discarded.
                    var localItemsFolder = $"{_environment.DocumentsFolder}/Velvivio/invoices/{invoiceId}";
                    if (IOHelper.IsDirectoryExists(localItemsFolder))
                    {
                        IOHelper.DeleteDirectory(localItemsFolder);
                    }

                    await _invoiceCache.Remove(invoiceId);
                    await _invoiceItemCache.RemoveAll(invoiceId);
                    await _invoiceAttachmentCache.RemoveAll(invoiceId);

                    // If the conflict reply names a parsable invoice id and intervention id, the
                    // server's invoice, lines and attachments are cached and its id is returned
                    // instead of the local one.
                    if (result.Item2.IsRight && Guid.TryParse(result.Item2.R.Id, out var newInvoiceId) && Guid.TryParse(result.Item2.R.InterventionId, out var _))
                    {
                        await _invoiceCache.Insert(InvoiceForInterventionToCreate.FromConflict(result.Item2.R).ToRaw());
                        await _invoiceItemCache.Insert(result.Item2.R.Items.Select(i => i.ToRaw(result.Item2.R.Id)));
                        await _invoiceAttachmentCache.Insert(result.Item2.R.Attachments.Select(a => a.ToRaw(result.Item2.R.Id)));
                        return Either.Right<Guid>(newInvoiceId);
                    }

                    // Otherwise the existing invoice is fetched from the server by intervention,
                    // and its id is returned if found.
                    var interventionInvoiceResult = await _invoiceService.GetByInterventionId(interventionReport.InterventionId, false).ConfigureAwait(false);
                    if (!interventionInvoiceResult.IsRight)
                    {
                        return Either.Left<Guid>();
                    }
                    return Either.Right<Guid>(interventionInvoiceResult.R.Id);

                case RequestResultEnum.Failure:
                    return Either.Left<Guid>();
            }

            // Reached for any status not handled by the switch.
            return Either.Left<Guid>();
        }

        public async Task<bool> ValidateByCompany(
            IInterventionReport interventionReport,
            IList<IInterventionReportItem> items,
            DateTime validateAt,
            Guid userId,
            bool ignoreMultiRepairmenPrerequisites,
            bool onlineOnly)
        {
            var serverUri = await _settingsService.GetServerUri().ConfigureAwait(false);
            // The server decides first; nothing local changes when it refuses.
            var result = await _interventionReportRequest.ValidateByCompany(serverUri, interventionReport.Id, interventionReport.InterventionId, validateAt, userId, ignoreMultiRepairmenPrerequisites, onlineOnly).ConfigureAwait(false);
            if (result)
            {
                // On success, the caller's report object is marked validated in place. The report
                // and the given items are then written to the cache. Items are inserted as given,
                // without clearing the report's other cached items.
                interventionReport.Validate();

                await _interventionReportCache.Insert(interventionReport.ToRaw()).ConfigureAwait(false);

                await _interventionReportItemCache.Insert(items.Select(i => i.ToRaw())).ConfigureAwait(false);
            }

            return result;
        }

        public async Task<bool> ValidateByClient(
            IInterventionReport interventionReport,
            IList<IInterventionReportItem> items,
            DateTime validateAt,
            Stream signature,
            string signedBy,
            bool ignoreMultiRepairmenPrerequisites,
            bool onlineOnly)
        {
            var serverUri = await _settingsService.GetServerUri().ConfigureAwait(false);
            // Same flow as company validation, except that the signature stream and signer name
            // are sent to the server.
            var result = await _interventionReportRequest.ValidateByClient(serverUri, interventionReport.Id, interventionReport.InterventionId, validateAt, signature, signedBy, ignoreMultiRepairmenPrerequisites, onlineOnly).ConfigureAwait(false);
            if (result)
            {
                interventionReport.Validate();

                await _interventionReportCache.Insert(interventionReport.ToRaw()).ConfigureAwait(false);

                await _interventionReportItemCache.Insert(items.Select(i => i.ToRaw())).ConfigureAwait(false);
            }

            return result;
        }

        public async Task<bool> GeneratePdf(Guid interventionReportId)
        {
            var serverUri = await _settingsService.GetServerUri().ConfigureAwait(false);
            // Only asks the server to build the PDF; nothing is cached. DownloadPdf fetches the
            // result.
            return await _interventionReportRequest.GeneratePdf(serverUri, interventionReportId).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns the id the caller should use for the report, or null on any failure. Any
        /// exception is also turned into null, so Create reports a failure rather than throwing.
        /// </summary>
        private async Task<Guid?> InternalCreate(
            Guid interventionReportId,
            Guid interventionId,
            DateTime creationDate)
        {
            try
            {
                // If the proposed id is already cached, the method retries with a fresh Guid until
                // it finds one that is not, without contacting the server.
                var exist = await _interventionReportCache.IsExist(interventionReportId).ConfigureAwait(false);
                if (exist)
                {
                    return await InternalCreate(Guid.NewGuid(), interventionId, creationDate).ConfigureAwait(false);
                }

                var serverUri = await _settingsService.GetServerUri().ConfigureAwait(false);
                var toCreate = new InterventionReportToCreate(interventionReportId, creationDate, interventionId);
                var result = await _interventionReportRequest.New(serverUri, toCreate).ConfigureAwait(false);
                switch (result.Item1)
                {
                    // The report is cached only after the server has created it.
                    case RequestResultEnum.Success:
                        await _interventionReportCache.Insert(toCreate.ToRaw()).ConfigureAwait(false);
                        return interventionReportId;

                    case RequestResultEnum.Conflict:
                        // On a conflict whose reply holds a parsable report id, cached data under
                        // both the local id and the server's id is purged. The server's report,
                        // items and attachments are then inserted, leaving a single copy under the
                        // server's id. For example, local id A conflicting with server id B
                        // returns B, and nothing remains cached under A.
                        if (result.Item2.IsRight && Guid.TryParse(result.Item2.R.Id, out var newInterventionReportId))
                        {
                            await _interventionReportCache.Remove(interventionReportId);
                            await _interventionReportItemCache.RemoveAll(interventionReportId);
                            await _interventionReportAttachmentCache.RemoveAll(interventionReportId);

                            await _interventionReportCache.Remove(newInterventionReportId);
                            await _interventionReportItemCache.RemoveAll(newInterventionReportId);
                            await _interventionReportAttachmentCache.RemoveAll(newInterventionReportId);

                            await _interventionReportCache.Insert(InterventionReportToCreate.FromConflict(result.Item2.R).ToRaw());
                            await _interventionReportItemCache.Insert(result.Item2.R.Items.Select(i => i.ToRaw(result.Item2.R.Id)));
                            await _interventionReportAttachmentCache.Insert(result.Item2.R.Attachments.Select(a => a.ToRaw(result.Item2.R.Id)));
                            return newInterventionReportId;
                        }
                        // When the conflict reply is unusable, the report is fetched from the
                        // server by intervention. That fetch also refreshes the caches.
                        var serverReport = await GetByInterventionId(interventionId, false).ConfigureAwait(false);
                        if (serverReport.IsRight)
                        {
                            return serverReport.R.Id;
                        }
                        return null;

                    case RequestResultEnum.Failure:
                        return null;

                    default:
                        return null;
                }
            }
            catch
            {
                // Any exception during the cache or server steps ends creation with null.
                return null;
            }
        }

        private IInterventionReport BuildInterventionReport(InterventionReportRaw report)
        {
            // Guid.Parse throws on malformed ids, so a raw row with a bad id fails the build. Text
            // fields are trimmed, and the archive and reopen dates stay null when absent.
            var interventionReportId = Guid.Parse(report.Id);
            var interventionId = Guid.Parse(report.InterventionId);
            var creationDate = report.CreationDate.DateTime;
            var interventionIdGuid = interventionId;
            var interventionReportNumber = report.InterventionReportNumber.TryTrim();
            var comment = report.Comment.TryTrim();
            var isValidated = report.IsValidated;
            DateTime? archiveDate = report.ArchiveDate?.DateTime;
            DateTime? reopenDate = report.ReopenDate?.DateTime;
            return new InterventionReportModel(interventionReportId, creationDate, interventionIdGuid, interventionReportNumber, comment, isValidated, archiveDate, reopenDate);
        }
    }
}
