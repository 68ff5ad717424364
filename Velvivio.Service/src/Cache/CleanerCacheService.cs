/*
 * Applies the server's deletions to the local cache. Cleanup reads the server address from
 * settings, and DeleteData asks the deleted-row request for every row removed since fromDate. Each
 * row's type string sends it to the matching cache's Remove. For attachments, pictures, equipment,
 * parts and categories, the related files or child pictures are deleted first, using the owning
 * service to find the record before its cache row goes. When the request succeeds, the server's
 * latest update time is written to the SQLite cache as deleted-row metadata; a failed request
 * returns false and this code writes nothing.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Velvivio.DataSource.Cache.CustomField;
using Velvivio.DataSource.Cache.Customer.Equipment;
using Velvivio.DataSource.Cache.Event;
using Velvivio.DataSource.Cache.EventType;
using Velvivio.DataSource.Cache.Intervention.Attachment;
using Velvivio.DataSource.Cache.Intervention.Equipment;
using Velvivio.DataSource.Cache.InterventionReport;
using Velvivio.DataSource.Cache.InterventionReport.Attachment;
using Velvivio.DataSource.Cache.InterventionType;
using Velvivio.DataSource.Cache.Invoice;
using Velvivio.DataSource.Cache.Invoice.Attachment;
using Velvivio.DataSource.Cache.LaborPrice;
using Velvivio.DataSource.Cache.Part;
using Velvivio.DataSource.Cache.PartCategory;
using Velvivio.DataSource.Cache.ServiceDelivery;
using Velvivio.DataSource.Cache.SQLite;
using Velvivio.DataSource.Cache.Travel;
using Velvivio.DataSource.Cache.User;
using Velvivio.DataSource.Data;
using Velvivio.Model.Customer.Equipment;
using Velvivio.Model.Data;
using Velvivio.Model.Data.Raw;
using Velvivio.Model.Intervention.Attachment;
using Velvivio.Model.InterventionReport.Attachment;
using Velvivio.Model.Invoice.Attachment;
using Velvivio.Model.Part;
using Velvivio.Model.PartCategory;
using Velvivio.Service.Catalog;
using Velvivio.Service.Customer.Equipment;
using Velvivio.Service.Intervention.Attachment;
using Velvivio.Service.Invoice.Attachment;
using Velvivio.Service.InterventionReport.Attachment;
using Velvivio.Service.Part;
using Velvivio.Service.PartCategory;
using Velvivio.Service.Settings;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.Helper;

namespace Velvivio.Service.Cache
{
    /// <summary>
    /// The fields are set once in the constructor and never reassigned, so each Cleanup call
    /// depends only on its fromDate argument and on what the server and the caches return.
    /// </summary>
    public class CleanerCacheService : ICleanerCacheService
    {
        /// <summary>
        /// Services used to look up a record and find its file on disk before the cache row is
        /// removed; the equipment and catalog ones also delete whole sets of attachments or
        /// pictures.
        /// </summary>
        private readonly IInterventionAttachmentService _interventionAttachmentService;

        private readonly IInvoiceAttachmentService _invoiceAttachmentService;

        private readonly IInterventionReportAttachmentService _interventionReportAttachmentService;

        private readonly ICustomerEquipmentService _customerEquipmentService;

        private readonly ICustomerEquipmentAttachmentService _customerEquipmentAttachmentService;

        private readonly ICatalogPicturesService _catalogPictureService;

        private readonly IPartService _partService;

        private readonly IPartCategoryService _partCategoryService;

        private readonly ISettingsService _settingsService;

        /// <summary>
        /// Caches whose rows are removed by id, one for each deleted-row type handled in
        /// DeleteData.
        /// </summary>
        private readonly IInterventionAttachmentCache _interventionAttachmentCache;

        private readonly IInterventionEquipmentCache _interventionEquipmentCache;

        private readonly IInterventionTypeCache _interventionTypeCache;

        private readonly ICustomFieldCache _customFieldCache;

        private readonly IInvoiceAttachmentCache _invoiceAttachmentCache;

        private readonly IInvoiceItemCache _invoiceItemCache;

        private readonly IServiceDeliveryCache _serviceDeliveryCache;

        private readonly ILaborPriceCache _laborPriceCache;

        private readonly ITravelPackageCache _travelPackageCache;

        private readonly IInterventionReportAttachmentCache _interventionReportAttachmentCache;

        private readonly IInterventionReportItemCache _interventionReportItemCache;

        private readonly ICustomerEquipmentCache _customerEquipmentCache;

        private readonly ICustomerEquipmentAttachmentCache _customerEquipmentAttachmentCache;

        private readonly ICustomerEquipmentMarkCache _customerEquipmentMarkCache;

        private readonly ICustomerEquipmentCategoryCache _customerEquipmentCategoryCache;

        private readonly ICustomerEquipmentTypeCache _customerEquipmentTypeCache;

        private readonly IPartCache _partCache;

        private readonly IPartPictureCache _partPictureCache;

        private readonly IPartCategoryCache _partCategoryCache;

        private readonly IPartCategoryPictureCache _partCategoryPictureCache;

        private readonly IUserCache _userCache;

        private readonly IEventCache _eventCache;

        private readonly IEventTypeCache _eventTypeCache;

        /// <summary>
        /// Receives the deleted-row metadata once a batch of deletions has been applied.
        /// </summary>
        private readonly ISQLiteCache _sqliteCache;

        /// <summary>
        /// Fetches the deleted rows from the server; its result is either a failure (IsLeft) or the
        /// rows together with the server's latest update time (R).
        /// </summary>
        private readonly IDeletedRowRequest _deletedRowRequest;

        /// <summary>
        /// Only stores the dependencies; nothing is called until Cleanup runs.
        /// </summary>
        public CleanerCacheService(IInterventionAttachmentService interventionAttachmentService,
                                   IInvoiceAttachmentService invoiceAttachmentService,
                                   IInterventionReportAttachmentService interventionReportAttachmentService,
                                   ICustomerEquipmentService customerEquipmentService,
                                   ICustomerEquipmentAttachmentService customerEquipmentAttachmentService,
                                   ICatalogPicturesService catalogPicturesService,
                                   IPartService partService,
                                   IPartCategoryService partCategoryService,
                                   ISettingsService settingsService,
                                   IInterventionAttachmentCache interventionAttachmentCache,
                                   IInterventionEquipmentCache interventionEquipmentCache,
                                   IInterventionTypeCache interventionTypeCache,
                                   ICustomFieldCache customFieldCache,
                                   IInvoiceAttachmentCache invoiceAttachmentCache,
                                   IInvoiceItemCache invoiceItemCache,
                                   IServiceDeliveryCache serviceDeliveryCache,
                                   ILaborPriceCache laborPriceCache,
                                   ITravelPackageCache travelPackageCache,
                                   IInterventionReportAttachmentCache interventionReportAttachmentCache,
                                   IInterventionReportItemCache interventionReportItemCache,
                                   ICustomerEquipmentCache customerEquipmentCache,
                                   ICustomerEquipmentAttachmentCache customerEquipmentAttachmentCache,
                                   ICustomerEquipmentMarkCache customerEquipmentMarkCache,
                                   ICustomerEquipmentCategoryCache customerEquipmentCategoryCache,
                                   ICustomerEquipmentTypeCache customerEquipmentTypeCache,
                                   IPartCache partCache,
                                   IPartPictureCache partPictureCache,
                                   IPartCategoryCache partCategoryCache,
                                   IPartCategoryPictureCache partCategoryPictureCache,
                                   IUserCache userCache,
                                   IEventCache eventCache,
                                   IEventTypeCache eventTypeCache,
                                   ISQLiteCache sqliteCache,
                                   IDeletedRowRequest deletedRowRequest)
        {
            _interventionAttachmentService = interventionAttachmentService;
            _invoiceAttachmentService      = invoiceAttachmentService;
            _interventionReportAttachmentService = interventionReportAttachmentService;
            _customerEquipmentService = customerEquipmentService;
            _customerEquipmentAttachmentService = customerEquipmentAttachmentService;
            _catalogPictureService         = catalogPicturesService;
            _partService                   = partService;
            _partCategoryService           = partCategoryService;
            _settingsService               = settingsService;
            _interventionAttachmentCache   = interventionAttachmentCache;
            _interventionEquipmentCache    = interventionEquipmentCache;
            _interventionTypeCache         = interventionTypeCache;
            _customFieldCache              = customFieldCache;
            _invoiceAttachmentCache        = invoiceAttachmentCache;
            _invoiceItemCache              = invoiceItemCache;
            _interventionReportAttachmentCache = interventionReportAttachmentCache;
            _interventionReportItemCache   = interventionReportItemCache;
            _serviceDeliveryCache          = serviceDeliveryCache;
            _laborPriceCache               = laborPriceCache;
            _travelPackageCache            = travelPackageCache;
            _customerEquipmentCache        = customerEquipmentCache;
            _customerEquipmentAttachmentCache = customerEquipmentAttachmentCache;
            _customerEquipmentMarkCache    = customerEquipmentMarkCache;
            _customerEquipmentCategoryCache = customerEquipmentCategoryCache;
            _customerEquipmentTypeCache    = customerEquipmentTypeCache;
            _partCache                     = partCache;
            _partPictureCache              = partPictureCache;
            _partCategoryCache             = partCategoryCache;
            _partCategoryPictureCache      = partCategoryPictureCache;
            _userCache                     = userCache;
            _eventCache                    = eventCache;
            _eventTypeCache                = eventTypeCache;
            _sqliteCache                   = sqliteCache;
            _deletedRowRequest             = deletedRowRequest;
        }

        /// <summary>
        /// Resolves the server URI from settings on every call, so a changed server address is used
        /// by the next cleanup, then returns DeleteData's result: false when the deleted-row
        /// request failed, true otherwise.
        /// </summary>
        public async Task<bool> Cleanup(DateTime fromDate)
        {
            var serverUri = await _settingsService.GetServerUri();
            return await DeleteData(serverUri, fromDate);
        }

        /// <summary>
        /// Rows are handled one at a time in the order the server lists them, and each removal is
        /// awaited before the next row starts.
        /// </summary>
        private async Task<bool> DeleteData(Uri serverUri, DateTime fromDate)
        {
            var dataAwait = await _deletedRowRequest.Get(serverUri, fromDate);
            // When the request fails, nothing is removed and the metadata is not touched.
            if (dataAwait.IsLeft)
            {
                return false;
            }

            // From here, data.Items holds the rows to apply and data.LatestUpdatedDate holds the
            // time to record once they are applied.
            var data = dataAwait.R;
            // The Any check only skips the loop. An empty list still reaches UpdateMetadataCache
            // below, so the stored timestamp advances even when nothing was deleted.
            if (data.Items.Any())
            {
                foreach (var deletedRow in data.Items)
                {
                    // Every id must be a GUID. Guid.Parse throws FormatException otherwise, which
                    // ends the call with that exception: rows already handled stay removed and the
                    // metadata is not written.
                    var id = Guid.Parse(deletedRow.Id);
                    // Type strings are matched exactly and case-sensitively. There is no default
                    // branch, so a type with no case here is skipped without any action.
                    switch (deletedRow.Type)
                    {
                        // The record is read before its cache row is removed because GetFileInfo
                        // needs it to locate the file. When the lookup returns null, no file is
                        // touched but the cache row is still removed; the other attachment and
                        // picture cases follow the same pattern.
                        case "invoice_attachment":
                            var invoiceAttachment = await _invoiceAttachmentService.GetAttachment(id);
                            if (invoiceAttachment != null)
                            {
                                IOHelper.DeleteFile(_invoiceAttachmentService.GetFileInfo(invoiceAttachment).FullName);
                            }

                            await _invoiceAttachmentCache.Remove(id);
                            break;
                        case "invoice_item":
                            // Item rows have no files, so only the cache row is removed, as in the
                            // other one-line cases below.
                            await _invoiceItemCache.Remove(id);
                            break;
                        case "intervention_report_attachment":
                            var interventionReportAttachment = await _interventionReportAttachmentService.GetAttachment(id);
                            if (interventionReportAttachment != null)
                            {
                                IOHelper.DeleteFile(_interventionReportAttachmentService.GetFileInfo(interventionReportAttachment).FullName);
                            }

                            await _interventionReportAttachmentCache.Remove(id);
                            break;
                        case "intervention_report_item":
                            await _interventionReportItemCache.Remove(id);
                            break;
                        case "service_delivery_item":
                            await _serviceDeliveryCache.Remove(id);
                            break;
                        case "labor_price_item":
                            await _laborPriceCache.Remove(id);
                            break;
                        case "travel_package_item":
                            await _travelPackageCache.Remove(id);
                            break;
                        // Removing equipment also deletes all of its attachments through
                        // DeleteAll, keyed by the equipment's ClientId and its id. That needs the
                        // equipment record, so the record is read first and the step is skipped
                        // when it is null.
                        case "equipment":
                            ICustomerEquipmentInfo customerEquipmentInfo = await _customerEquipmentService.Get(id);
                            if (customerEquipmentInfo != null)
                            {
                                await _customerEquipmentAttachmentService.DeleteAll(customerEquipmentInfo.ClientId, id);
                            }

                            await _customerEquipmentCache.Remove(id);
                            break;
                        // Both the attachment file and its thumbnail are deleted, each located
                        // from the same attachment record.
                        case "equipment_attachment":
                            var customerEquipmentAttachment = await _customerEquipmentAttachmentService.Get(id);
                            if (customerEquipmentAttachment != null)
                            {
                                var fileInfo = _customerEquipmentAttachmentService.GetFileInfo(customerEquipmentAttachment);
                                var thumbnailFileInfo =
                                    _customerEquipmentAttachmentService.GetThumbnailFileInfo(customerEquipmentAttachment);
                                IOHelper.DeleteFile(fileInfo.FullName);
                                IOHelper.DeleteFile(thumbnailFileInfo.FullName);
                            }

                            await _customerEquipmentAttachmentCache.Remove(id);
                            break;
                        case "equipment_type":
                            await _customerEquipmentTypeCache.Remove(id);
                            break;
                        case "equipment_mark":
                            await _customerEquipmentMarkCache.Remove(id);
                            break;
                        case "equipment_category":
                            await _customerEquipmentCategoryCache.Remove(id);
                            break;
                        // The part service returns an Either rather than null. Only a Right result
                        // supplies the CatalogId needed to delete all the part's pictures; a Left
                        // result just skips that step before the cache removal.
                        case "part":
                            var partAwait = await _partService.Get(id);
                            if (partAwait.IsRight)
                            {
                                await _catalogPictureService.DeleteAllPartPicture(partAwait.R.CatalogId, partAwait.R.Id);
                            }

                            await _partCache.Remove(id);
                            break;
                        case "part_picture":
                            var partPicture = await _catalogPictureService.GetPartPicture(id);
                            if (partPicture != null)
                            {
                                IOHelper.DeleteFile(_catalogPictureService.GetPartPictureFileInfo(partPicture).FullName);
                            }

                            await _partPictureCache.Remove(id);
                            break;
                        // Works like the part case: the category's pictures are deleted by its
                        // CatalogId and Id only when the lookup succeeds.
                        case "category":
                            var partCategoryAwait = await _partCategoryService.Get(id);
                            if (partCategoryAwait.IsRight)
                            {
                                await _catalogPictureService.DeleteAllCategoryPicture(partCategoryAwait.R.CatalogId, partCategoryAwait.R.Id);
                            }

                            await _partCategoryCache.Remove(id);
                            break;
                        case "category_picture":
                            var partCategoryPicture = await _catalogPictureService.GetCategoryPicture(id);
                            if (partCategoryPicture != null)
                            {
                                IOHelper.DeleteFile(_catalogPictureService.GetCategoryPictureFileInfo(partCategoryPicture).FullName);
                            }

                            await _partCategoryPictureCache.Remove(id);
                            break;
                        case "intervention_attachment":
                            var interventionAttachment = await _interventionAttachmentService.Get(id);
                            if (interventionAttachment != null)
                            {
                                IOHelper.DeleteFile(_interventionAttachmentService.GetFileInfo(interventionAttachment).FullName);
                            }

                            await _interventionAttachmentCache.Remove(id);
                            break;
                        case "intervention_equipment":
                            await _interventionEquipmentCache.Remove(id);
                            break;
                        case "intervention_type":
                            await _interventionTypeCache.Remove(id);
                            break;
                        case "custom_field":
                            await _customFieldCache.Remove(id);
                            break;
                        case "user":
                            await _userCache.Remove(id);
                            break;
                        case "event":
                            await _eventCache.Remove(id);
                            break;
                        case "event_type":
                            await _eventTypeCache.Remove(id);
                            break;
                    }
                }
            }

            // Reached after every successful request, whether or not any row was handled; the
            // server's string is checked inside UpdateMetadataCache.
            await UpdateMetadataCache(data.LatestUpdatedDate);
            return true;
        }

        /// <summary>
        /// Stores the server's latest update time as deleted-row metadata only when the string is
        /// present, parses exactly and is not DateTime.MinValue. In every other case it returns
        /// without writing, so any earlier metadata stays as it was.
        /// </summary>
        private async Task UpdateMetadataCache(string latestUpdatedDate)
        {
            if (latestUpdatedDate.IsNullOrEmpty())
            {
                return;
            }

            // The exact format needs whole seconds, with T and Z in fixed places, parsed with the
            // invariant culture. A value with fractional seconds or a numeric offset fails
            // TryParseExact and is ignored instead of throwing.
            if (!DateTime.TryParseExact(latestUpdatedDate,
                                        "yyyy-MM-ddTHH:mm:ssZ",
                                        CultureInfo.InvariantCulture,
                                        DateTimeStyles.AdjustToUniversal,
                                        out DateTime lastUpdatedDate))
            {
                return;
            }

            // A string that parses to DateTime.MinValue is treated as having no timestamp and is
            // not stored.
            if (lastUpdatedDate == DateTime.MinValue)
            {
                return;
            }

            var metadataRaw = new DeletedRowMetadataRaw
            {
                LastUpdated = lastUpdatedDate
            };
            // InsertOrReplaceAsync overwrites an existing row with the same key instead of failing
            // on the duplicate.
            await _sqliteCache.InsertOrReplaceAsync(metadataRaw);
        }
    }
}
