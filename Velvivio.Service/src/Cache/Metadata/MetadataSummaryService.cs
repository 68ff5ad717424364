/*
 * Builds a summary of when each locally cached data set was last synced. Get reads one metadata
 * record per cached type through GetLastUpdatedOf and fills the matching property of
 * MetadataSummary. Types that were never synced are reported as DateTime.MinValue.
 */
using System;
using System.Threading.Tasks;
using Velvivio.DataSource.Cache.SQLite;
using Velvivio.Model.Appointment.Raw;
using Velvivio.Model.Cache;
using Velvivio.Model.Catalog.Raw;
using Velvivio.Model.CustomField.Raw;
using Velvivio.Model.Customer.Raw;
using Velvivio.Model.Data.Raw;
using Velvivio.Model.Event.Raw;
using Velvivio.Model.EventType.Raw;
using Velvivio.Model.Intervention.Raw;
using Velvivio.Model.Invoice.Attachment.Raw;
using Velvivio.Model.Invoice.Item.Raw;
using Velvivio.Model.Invoice.Raw;
using Velvivio.Model.InterventionReport.Item.Raw;
using Velvivio.Model.InterventionReport.Raw;
using Velvivio.Model.LaborPrice.Raw;
using Velvivio.Model.Part.Raw;
using Velvivio.Model.PartCategory.Raw;
using Velvivio.Model.ServiceDelivery.Raw;
using Velvivio.Model.Settings.Raw;
using Velvivio.Model.Travel.Raw;
using Velvivio.Model.User.Raw;

namespace Velvivio.Service.Cache.Metadata
{
    public class MetadataSummaryService : IMetadataSummaryService
    {
        /// <summary>
        /// The single store queried for every metadata type. The generic type argument of each
        /// lookup selects which metadata record is read.
        /// </summary>
        private readonly ISQLiteCache _sqliteCache;

        public MetadataSummaryService(ISQLiteCache sqliteCache)
        {
            _sqliteCache = sqliteCache;
        }

        /// <summary>
        /// Each lookup is awaited before the next one starts, so the reads run one after another in
        /// property order. A lookup that throws aborts the whole summary rather than leaving one
        /// property unset.
        /// </summary>
        public async Task<IMetadataSummary> Get()
        {
            // Cleanup reports the sync time of deleted-row tracking rather than of a data set.
            // Equipments and the properties after it read the customer equipment metadata types.
            return new MetadataSummary
            {
                GeneralSettings = await GetLastUpdatedOf<GeneralSettingsMetadataRaw>(),
                PlanningSettings = await GetLastUpdatedOf<PlanningSettingsMetadataRaw>(),
                InterventionTypes = await GetLastUpdatedOf<InterventionTypeMetadataRaw>(),
                CustomFields = await GetLastUpdatedOf<CustomFieldMetadataRaw>(),
                EventTypes = await GetLastUpdatedOf<EventTypeMetadataRaw>(),
                ServiceDeliveries = await GetLastUpdatedOf<ServiceDeliveryMetadataRaw>(),
                LaborPrices = await GetLastUpdatedOf<LaborPriceMetadataRaw>(),
                TravelOptions = await GetLastUpdatedOf<TravelOptionsMetadataRaw>(),
                TravelPackages = await GetLastUpdatedOf<TravelPackageMetadataRaw>(),
                Users = await GetLastUpdatedOf<UserMetadataRaw>(),
                Customers = await GetLastUpdatedOf<CustomerInfoMetadataRaw>(),
                CustomersHistory = await GetLastUpdatedOf<CustomerHistoryMetadataRaw>(),
                Appointments = await GetLastUpdatedOf<AppointmentMetadataRaw>(),
                Events = await GetLastUpdatedOf<EventMetadataRaw>(),
                Interventions = await GetLastUpdatedOf<InterventionMetadataRaw>(),
                InterventionAttachments = await GetLastUpdatedOf<InterventionAttachmentMetadataRaw>(),
                InterventionEquipments = await GetLastUpdatedOf<InterventionEquipmentMetadataRaw>(),
                Catalogs = await GetLastUpdatedOf<CatalogMetadataRaw>(),
                PartCategories = await GetLastUpdatedOf<PartCategoryMetadataRaw>(),
                Parts = await GetLastUpdatedOf<PartMetadataRaw>(),
                PartCategoryPictures = await GetLastUpdatedOf<PartCategoryPictureInfoMetadataRaw>(),
                PartPictures = await GetLastUpdatedOf<PartPictureInfoMetadataRaw>(),
                InvoiceAttachments = await GetLastUpdatedOf<InvoiceAttachmentMetadataRaw>(),
                InvoiceItems = await GetLastUpdatedOf<InvoiceItemMetadataRaw>(),
                Invoices = await GetLastUpdatedOf<InvoiceMetadataRaw>(),
                InterventionReportAttachments = await GetLastUpdatedOf<InterventionReportAttachmentMetadataRaw>(),
                InterventionReportItems = await GetLastUpdatedOf<InterventionReportItemMetadataRaw>(),
                InterventionReports = await GetLastUpdatedOf<InterventionReportMetadataRaw>(),
                Equipments = await GetLastUpdatedOf<CustomerEquipmentInfoMetadataRaw>(),
                EquipmentMarks = await GetLastUpdatedOf<CustomerEquipmentMarkInfoMetadataRaw>(),
                EquipmentEnergies = await GetLastUpdatedOf<CustomerEquipmentEnergyInfoMetadataRaw>(),
                EquipmentCategories = await GetLastUpdatedOf<CustomerEquipmentCategoryInfoMetadataRaw>(),
                EquipmentTypes = await GetLastUpdatedOf<CustomerEquipmentTypeInfoMetadataRaw>(),
                EquipmentAttachments = await GetLastUpdatedOf<CustomerEquipmentAttachmentInfoMetadataRaw>(),
                Cleanup = await GetLastUpdatedOf<DeletedRowMetadataRaw>(),
            };
        }

        /// <summary>
        /// Returns the last update time recorded for one metadata type. The constraints limit it to
        /// parameterless SQLite records that implement IMetadata, which is how LastUpdated is
        /// reachable on the generic type.
        /// </summary>
        private async Task<DateTime> GetLastUpdatedOf<TMetadataCache>()
            where TMetadataCache : SQLiteObject, IMetadata, new()
        {
            // Every metadata type is looked up under the same key "METADATA", so the type argument
            // alone decides which record comes back.
            var result = await _sqliteCache.FindAsync<TMetadataCache>("METADATA");
            // A missing record turns into null through ?. and falls back to DateTime.MinValue, so
            // a type that was never synced reads as the earliest possible date instead of failing.
            return result?.LastUpdated.DateTime ?? DateTime.MinValue;
        }
    }
}
