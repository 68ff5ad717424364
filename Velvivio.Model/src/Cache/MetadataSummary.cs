/*
 * Holds one timestamp per cached data set and turns them into the query string of a request. Each
 * DateTime property stands for one data set, and DateTime.MinValue means that set has no
 * timestamp. ToQuery passes every property through AddParameter, which drops MinValue entries and
 * formats the rest. A summary for which IsAllMin is true, such as the one Min returns, therefore
 * yields an empty string. A new data set must be added to IsAllMin, ToQuery and Min alike, or the
 * three stop agreeing on which sets exist.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;

namespace Velvivio.Model.Cache
{
    public class MetadataSummary : IMetadataSummary
    {
        /// <summary>
        /// DateTime.MinValue is also the default for a new instance, so any property left unset
        /// here is left out of ToQuery.
        /// </summary>
        public DateTime GeneralSettings { get; set; }

        public DateTime PlanningSettings { get; set; }

        public DateTime InterventionTypes { get; set; }

        public DateTime CustomFields { get; set; }

        public DateTime EventTypes { get; set; }

        public DateTime ServiceDeliveries { get; set; }

        public DateTime LaborPrices { get; set; }

        public DateTime TravelOptions { get; set; }

        public DateTime TravelPackages { get; set; }

        public DateTime Users { get; set; }

        public DateTime Customers { get; set; }

        public DateTime CustomersHistory { get; set; }

        public DateTime Appointments { get; set; }

        public DateTime Events { get; set; }

        public DateTime Interventions { get; set; }

        public DateTime InterventionAttachments { get; set; }

        public DateTime InterventionEquipments { get; set; }

        public DateTime Catalogs { get; set; }

        public DateTime PartCategories { get; set; }

        public DateTime Parts { get; set; }

        public DateTime PartCategoryPictures { get; set; }

        public DateTime PartPictures { get; set; }

        public DateTime InvoiceAttachments { get; set; }

        public DateTime InvoiceItems { get; set; }

        public DateTime Invoices { get; set; }

        public DateTime InterventionReportAttachments { get; set; }

        public DateTime InterventionReportItems { get; set; }

        public DateTime InterventionReports { get; set; }

        public DateTime Equipments { get; set; }

        public DateTime EquipmentMarks { get; set; }

        public DateTime EquipmentEnergies { get; set; }

        public DateTime EquipmentCategories { get; set; }

        public DateTime EquipmentTypes { get; set; }

        public DateTime EquipmentAttachments { get; set; }

        public DateTime Cleanup { get; set; }

        /// <summary>
        /// True only when all 35 timestamp properties still hold DateTime.MinValue; a single set
        /// value makes it false, and in that case ToQuery returns a non-empty string.
        /// </summary>
        public bool IsAllMin =>
            GeneralSettings == DateTime.MinValue
            && PlanningSettings == DateTime.MinValue
            && InterventionTypes == DateTime.MinValue
            && CustomFields == DateTime.MinValue
            && EventTypes == DateTime.MinValue
            && ServiceDeliveries == DateTime.MinValue
            && LaborPrices == DateTime.MinValue
            && TravelOptions == DateTime.MinValue
            && TravelPackages == DateTime.MinValue
            && Users == DateTime.MinValue
            && Customers == DateTime.MinValue
            && CustomersHistory == DateTime.MinValue
            && Appointments == DateTime.MinValue
            && Events == DateTime.MinValue
            && Interventions == DateTime.MinValue
            && InterventionAttachments == DateTime.MinValue
            && InterventionEquipments == DateTime.MinValue
            && Catalogs == DateTime.MinValue
            && PartCategories == DateTime.MinValue
            && Parts == DateTime.MinValue
            && PartCategoryPictures == DateTime.MinValue
            && PartPictures == DateTime.MinValue
            && InvoiceAttachments == DateTime.MinValue
            && InvoiceItems == DateTime.MinValue
            && Invoices == DateTime.MinValue
            && InterventionReportAttachments == DateTime.MinValue
            && InterventionReportItems == DateTime.MinValue
            && InterventionReports == DateTime.MinValue
            && Equipments == DateTime.MinValue
            && EquipmentMarks == DateTime.MinValue
            && EquipmentEnergies == DateTime.MinValue
            && EquipmentCategories == DateTime.MinValue
            && EquipmentTypes == DateTime.MinValue
            && EquipmentAttachments == DateTime.MinValue
            && Cleanup == DateTime.MinValue;

        /// <summary>
        /// Builds the query string from the 35 timestamps in a fixed order, keeping only those not
        /// equal to DateTime.MinValue. If only Users and Cleanup are set, the result has the form
        /// "?users=...&amp;cleanup=...". If none is set, the result is empty.
        /// </summary>
        public string ToQuery()
        {
            var parameters = new List<string>();

            // The key order here is the order of the pairs in the output. It follows the property
            // order except that interventions comes before events and equipmentCategories before
            // equipmentEnergies.
            AddParameter(parameters, "generalSettings", GeneralSettings);
            AddParameter(parameters, "planningSettings", PlanningSettings);
            AddParameter(parameters, "interventionTypes", InterventionTypes);
            AddParameter(parameters, "customFields", CustomFields);
            AddParameter(parameters, "eventTypes", EventTypes);
            AddParameter(parameters, "serviceDeliveries", ServiceDeliveries);
            AddParameter(parameters, "laborPrices", LaborPrices);
            AddParameter(parameters, "travelOptions", TravelOptions);
            AddParameter(parameters, "travelPackages", TravelPackages);
            AddParameter(parameters, "users", Users);
            AddParameter(parameters, "customers", Customers);
            AddParameter(parameters, "customersHistory", CustomersHistory);
            AddParameter(parameters, "appointments", Appointments);
            AddParameter(parameters, "interventions", Interventions);
            AddParameter(parameters, "events", Events);
            AddParameter(parameters, "interventionAttachments", InterventionAttachments);
            AddParameter(parameters, "interventionEquipments", InterventionEquipments);
            AddParameter(parameters, "catalogs", Catalogs);
            AddParameter(parameters, "partCategories", PartCategories);
            AddParameter(parameters, "parts", Parts);
            AddParameter(parameters, "partCategoryPictures", PartCategoryPictures);
            AddParameter(parameters, "partPictures", PartPictures);
            AddParameter(parameters, "invoiceAttachments", InvoiceAttachments);
            AddParameter(parameters, "invoiceItems", InvoiceItems);
            AddParameter(parameters, "invoices", Invoices);
            AddParameter(parameters, "interventionReportAttachments", InterventionReportAttachments);
            AddParameter(parameters, "interventionReportItems", InterventionReportItems);
            AddParameter(parameters, "interventionReports", InterventionReports);
            AddParameter(parameters, "equipments", Equipments);
            AddParameter(parameters, "equipmentMarks", EquipmentMarks);
            AddParameter(parameters, "equipmentCategories", EquipmentCategories);
            AddParameter(parameters, "equipmentEnergies", EquipmentEnergies);
            AddParameter(parameters, "equipmentTypes", EquipmentTypes);
            AddParameter(parameters, "equipmentAttachments", EquipmentAttachments);
            AddParameter(parameters, "cleanup", Cleanup);

            // Nothing was kept, so return an empty string rather than a lone "?".
            if (parameters.Count == 0)
            {
                return string.Empty;
            }

            // Joins the kept pairs with "&" after a leading "?", so two pairs a=1 and b=2 give
            // "?a=1&b=2".
            return "?" + string.Join("&", parameters);
        }

        /// <summary>
        /// Builds a new instance on each access, so a caller can change the result without
        /// affecting later ones; since default DateTime equals MinValue, this matches a plain new
        /// MetadataSummary.
        /// </summary>
        public static IMetadataSummary Min
            => new MetadataSummary
            {
                GeneralSettings = DateTime.MinValue,
                PlanningSettings = DateTime.MinValue,
                InterventionTypes = DateTime.MinValue,
                CustomFields = DateTime.MinValue,
                EventTypes = DateTime.MinValue,
                ServiceDeliveries = DateTime.MinValue,
                LaborPrices = DateTime.MinValue,
                TravelOptions = DateTime.MinValue,
                TravelPackages = DateTime.MinValue,
                Users = DateTime.MinValue,
                Customers = DateTime.MinValue,
                CustomersHistory = DateTime.MinValue,
                Appointments = DateTime.MinValue,
                Events = DateTime.MinValue,
                Interventions = DateTime.MinValue,
                InterventionAttachments = DateTime.MinValue,
                InterventionEquipments = DateTime.MinValue,
                Catalogs = DateTime.MinValue,
                PartCategories = DateTime.MinValue,
                Parts = DateTime.MinValue,
                PartCategoryPictures = DateTime.MinValue,
                PartPictures = DateTime.MinValue,
                InvoiceAttachments = DateTime.MinValue,
                InvoiceItems = DateTime.MinValue,
                Invoices = DateTime.MinValue,
                InterventionReportAttachments = DateTime.MinValue,
                InterventionReportItems = DateTime.MinValue,
                InterventionReports = DateTime.MinValue,
                Equipments = DateTime.MinValue,
                EquipmentMarks = DateTime.MinValue,
                EquipmentEnergies = DateTime.MinValue,
                EquipmentCategories = DateTime.MinValue,
                EquipmentTypes = DateTime.MinValue,
                EquipmentAttachments = DateTime.MinValue,
                Cleanup = DateTime.MinValue,
            };

        /// <summary>
        /// Adds name=value to the list unless dt is DateTime.MinValue. The value uses the
        /// invariant-culture pattern yyyy-MM-dd HH:mm:ss with a 24-hour clock. Fractions of a
        /// second and the DateTime kind are not written.
        /// </summary>
        private static void AddParameter(ICollection<string> parameters, string name, DateTime dt)
        {
            if (dt != DateTime.MinValue)
            {
                // WebUtility.UrlEncode turns the space between date and time into "+" and each
                // colon into "%3A", so a time of 14:07:09 is sent as 14%3A07%3A09.
                parameters.Add(name + "=" + WebUtility.UrlEncode(dt.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)));
            }
        }
    }
}
