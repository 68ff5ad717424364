/*
 * Names each kind of data download, numbered 0 to 34 with no gaps. Every member carries a
 * Localized key, and a whole family of members shares one key, so several values map to the same
 * key. IOutdatedData.Get takes one of these values. The numbers are written out, so adding or
 * moving a member does not renumber the rest.
 */
using Velvivio.Toolkit.Attributes;

namespace Velvivio.Model.Cache
{
    public enum RequestType
    {
        /// <summary>
        /// The five settings members, 0 to 4, all carry DownloadSettingsData, so the key alone
        /// cannot tell them apart.
        /// </summary>
        [Localized("DownloadSettingsData")] GeneralSettings = 0,
        [Localized("DownloadSettingsData")] PlanningSettings = 1,
        [Localized("DownloadSettingsData")] InterventionType = 2,
        [Localized("DownloadSettingsData")] CustomField = 3,
        [Localized("DownloadSettingsData")] EventType = 4,

        [Localized("DownloadInterventionData")] Intervention = 5,
        [Localized("DownloadInterventionData")] InterventionAttachment = 6,
        [Localized("DownloadInterventionData")] InterventionEquipment = 7,

        [Localized("DownloadCustomerData")] Customer = 8,
        [Localized("DownloadCustomerData")] CustomerHistory = 9,

        [Localized("DownloadUserData")] User = 10,

        [Localized("DownloadAppointmentData")] Appointment = 11,
        [Localized("DownloadAppointmentData")] Event = 12,

        /// <summary>
        /// The catalog family covers 13 to 17, five members. Only the equipment family, 28 to 33,
        /// is larger.
        /// </summary>
        [Localized("DownloadCatalogData")] Catalog = 13,
        [Localized("DownloadCatalogData")] PartCategory = 14,
        [Localized("DownloadCatalogData")] Part = 15,
        [Localized("DownloadCatalogData")] PartCategoryPicture = 16,
        [Localized("DownloadCatalogData")] PartPicture = 17,

        [Localized("DownloadServiceDeliveryData")] ServiceDelivery = 18,

        [Localized("DownloadLaborPriceData")] LaborPrice = 19,

        [Localized("DownloadTravelPackageData")] TravelPackage = 20,
        [Localized("DownloadTravelPackageData")] TravelOptions = 21,

        [Localized("DownloadInvoiceData")] Invoice = 22,
        [Localized("DownloadInvoiceData")] InvoiceAttachment = 23,
        [Localized("DownloadInvoiceData")] InvoiceItem = 24,

        [Localized("DownloadInterventionReportData")] InterventionReport = 25,
        [Localized("DownloadInterventionReportData")] InterventionReportAttachment = 26,
        [Localized("DownloadInterventionReportData")] InterventionReportItem = 27,

        [Localized("DownloadEquipmentData")] Equipment = 28,
        [Localized("DownloadEquipmentData")] EquipmentAttachment = 29,
        [Localized("DownloadEquipmentData")] EquipmentMark = 30,
        [Localized("DownloadEquipmentData")] EquipmentEnergy = 31,
        [Localized("DownloadEquipmentData")] EquipmentCategory = 32,
        [Localized("DownloadEquipmentData")] EquipmentType = 33,

        /// <summary>
        /// Cleanup is the highest value. Like User, ServiceDelivery and LaborPrice, it has a key no
        /// other member shares.
        /// </summary>
        [Localized("DownloadCleanupData")] Cleanup = 34
    }
}
