/*
 * Receives the server's outdated flags as JSON, one bool for each kind of synced data plus one for
 * cleanup. Every property pairs DefaultValue(true) with DefaultValueHandling.Populate. When
 * Newtonsoft deserializes a body that omits a key, that property is therefore set to true rather
 * than left false. OutdatedData.ConvertFrom then copies each flag, one to one, next to the
 * matching date from the metadata summary.
 */
using System.ComponentModel;
using Newtonsoft.Json;

namespace Velvivio.Model.Data.Json
{
    /// <summary>
    /// Creating this class directly, without Newtonsoft, leaves every bool false. The true defaults
    /// apply only during deserialization.
    /// </summary>
    public class OutdatedDataJson
    {
        /// <summary>
        /// This rule holds for every property below: a missing key gives true, and an explicit true
        /// or false is kept as sent. For example, the body {"general_settings": false} yields
        /// GeneralSettings false and every other property true. Populate alone lacks the Ignore
        /// bit, so serializing still writes every key, true values included.
        /// </summary>
        [DefaultValue(true), JsonProperty("general_settings", DefaultValueHandling = DefaultValueHandling.Populate)]
        public bool GeneralSettings { get; set; }

        [DefaultValue(true), JsonProperty("planning_settings", DefaultValueHandling = DefaultValueHandling.Populate)]
        public bool PlanningSettings { get; set; }

        /// <summary>
        /// The key intervention_types feeds the pair that OutdatedData.Get returns for the singular
        /// RequestType.InterventionType.
        /// </summary>
        [DefaultValue(true), JsonProperty("intervention_types", DefaultValueHandling = DefaultValueHandling.Populate)]
        public bool InterventionTypes { get; set; }

        /// <summary>
        /// The key custom_fields ends up under RequestType.CustomField in OutdatedData.
        /// </summary>
        [DefaultValue(true), JsonProperty("custom_fields", DefaultValueHandling = DefaultValueHandling.Populate)]
        public bool CustomFields { get; set; }

        [DefaultValue(true), JsonProperty("event_types", DefaultValueHandling = DefaultValueHandling.Populate)]
        public bool EventTypes { get; set; }

        /// <summary>
        /// The key service_deliveries is reached through RequestType.ServiceDelivery.
        /// </summary>
        [DefaultValue(true), JsonProperty("service_deliveries", DefaultValueHandling = DefaultValueHandling.Populate)]
        public bool ServiceDeliveries { get; set; }

        [DefaultValue(true), JsonProperty("labor_prices", DefaultValueHandling = DefaultValueHandling.Populate)]
        public bool LaborPrices { get; set; }

        /// <summary>
        /// Unlike most keys, travel_options keeps the same name as its RequestType.TravelOptions
        /// case in OutdatedData.Get.
        /// </summary>
        [DefaultValue(true), JsonProperty("travel_options", DefaultValueHandling = DefaultValueHandling.Populate)]
        public bool TravelOptions { get; set; }

        [DefaultValue(true), JsonProperty("travel_packages", DefaultValueHandling = DefaultValueHandling.Populate)]
        public bool TravelPackages { get; set; }

        [DefaultValue(true), JsonProperty("users", DefaultValueHandling = DefaultValueHandling.Populate)]
        public bool Users { get; set; }

        [DefaultValue(true), JsonProperty("customers", DefaultValueHandling = DefaultValueHandling.Populate)]
        public bool Customers { get; set; }

        /// <summary>
        /// The key customers_history is separate from customers, so the two are flagged
        /// independently. Its flag is read through RequestType.CustomerHistory.
        /// </summary>
        [DefaultValue(true), JsonProperty("customers_history", DefaultValueHandling = DefaultValueHandling.Populate)]
        public bool CustomersHistory { get; set; }

        [DefaultValue(true), JsonProperty("appointments", DefaultValueHandling = DefaultValueHandling.Populate)]
        public bool Appointments { get; set; }

        [DefaultValue(true), JsonProperty("events", DefaultValueHandling = DefaultValueHandling.Populate)]
        public bool Events { get; set; }

        [DefaultValue(true), JsonProperty("interventions", DefaultValueHandling = DefaultValueHandling.Populate)]
        public bool Interventions { get; set; }

        [DefaultValue(true), JsonProperty("intervention_attachments", DefaultValueHandling = DefaultValueHandling.Populate)]
        public bool InterventionAttachments { get; set; }

        [DefaultValue(true), JsonProperty("intervention_equipments", DefaultValueHandling = DefaultValueHandling.Populate)]
        public bool InterventionEquipments { get; set; }

        [DefaultValue(true), JsonProperty("catalogs", DefaultValueHandling = DefaultValueHandling.Populate)]
        public bool Catalogs { get; set; }

        [DefaultValue(true), JsonProperty("part_categories", DefaultValueHandling = DefaultValueHandling.Populate)]
        public bool PartCategories { get; set; }

        [DefaultValue(true), JsonProperty("parts", DefaultValueHandling = DefaultValueHandling.Populate)]
        public bool Parts { get; set; }

        /// <summary>
        /// The picture keys for part categories and parts are separate from part_categories and
        /// parts. An empty body {} therefore marks all four as outdated.
        /// </summary>
        [DefaultValue(true), JsonProperty("part_category_pictures", DefaultValueHandling = DefaultValueHandling.Populate)]
        public bool PartCategoryPictures { get; set; }

        [DefaultValue(true), JsonProperty("part_pictures", DefaultValueHandling = DefaultValueHandling.Populate)]
        public bool PartPictures { get; set; }

        [DefaultValue(true), JsonProperty("invoice_attachments", DefaultValueHandling = DefaultValueHandling.Populate)]
        public bool InvoiceAttachments { get; set; }

        [DefaultValue(true), JsonProperty("invoice_items", DefaultValueHandling = DefaultValueHandling.Populate)]
        public bool InvoiceItems { get; set; }

        [DefaultValue(true), JsonProperty("invoices", DefaultValueHandling = DefaultValueHandling.Populate)]
        public bool Invoices { get; set; }

        [DefaultValue(true), JsonProperty("intervention_report_attachments", DefaultValueHandling = DefaultValueHandling.Populate)]
        public bool InterventionReportAttachments { get; set; }

        [DefaultValue(true), JsonProperty("intervention_report_items", DefaultValueHandling = DefaultValueHandling.Populate)]
        public bool InterventionReportItems { get; set; }

        [DefaultValue(true), JsonProperty("intervention_reports", DefaultValueHandling = DefaultValueHandling.Populate)]
        public bool InterventionReports { get; set; }

        [DefaultValue(true), JsonProperty("equipments", DefaultValueHandling = DefaultValueHandling.Populate)]
        public bool Equipments { get; set; }

        [DefaultValue(true), JsonProperty("equipment_marks", DefaultValueHandling = DefaultValueHandling.Populate)]
        public bool EquipmentMarks { get; set; }

        [DefaultValue(true), JsonProperty("equipment_energies", DefaultValueHandling = DefaultValueHandling.Populate)]
        public bool EquipmentEnergies { get; set; }

        [DefaultValue(true), JsonProperty("equipment_categories", DefaultValueHandling = DefaultValueHandling.Populate)]
        public bool EquipmentCategories { get; set; }

        [DefaultValue(true), JsonProperty("equipment_types", DefaultValueHandling = DefaultValueHandling.Populate)]
        public bool EquipmentTypes { get; set; }

        [DefaultValue(true), JsonProperty("equipment_attachments", DefaultValueHandling = DefaultValueHandling.Populate)]
        public bool EquipmentAttachments { get; set; }

        /// <summary>
        /// The cleanup key follows the same default, so {} marks cleanup as outdated along with
        /// every data kind.
        /// </summary>
        [DefaultValue(true), JsonProperty("cleanup", DefaultValueHandling = DefaultValueHandling.Populate)]
        public bool Cleanup { get; set; }
    }
}
