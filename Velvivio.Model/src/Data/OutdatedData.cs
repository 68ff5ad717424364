/*
 * For each kind of synced data, holds a pair of an outdated flag and a date taken from an
 * IMetadataSummary, and returns that pair by RequestType. The Outdated factory sets every flag to
 * true. ConvertFrom instead takes each flag from a deserialized OutdatedDataJson reply. Both
 * factories read the dates from the same summary properties, so the flags are the only difference
 * between their results. Callers then call Get with a RequestType to read one pair. The setters
 * are private, so the pairs cannot be replaced from outside once built.
 */
using System;
using Velvivio.Model.Cache;
using Velvivio.Model.Data.Json;

namespace Velvivio.Model.Data
{
    /// <summary>
    /// The implicit parameterless constructor is still public and leaves every pair null. On such
    /// an instance, Get returns null for each mapped RequestType and a real pair only from its
    /// default branch.
    /// </summary>
    public class OutdatedData : IOutdatedData
    {
        /// <summary>
        /// Each pair holds the outdated flag first and the summary date second. These properties
        /// are written only in this class's object initializers and read only through Get.
        /// </summary>
        private Tuple<bool, DateTime> GeneralSettings { get; set; }

        private Tuple<bool, DateTime> PlanningSettings { get; set; }

        private Tuple<bool, DateTime> InterventionTypes { get; set; }

        /// <summary>
        /// Returned for RequestType.CustomField. In ConvertFrom its flag comes from the
        /// custom_fields JSON key.
        /// </summary>
        private Tuple<bool, DateTime> CustomFields { get; set; }

        private Tuple<bool, DateTime> EventTypes { get; set; }

        private Tuple<bool, DateTime> ServiceDeliveries { get; set; }

        private Tuple<bool, DateTime> LaborPrices { get; set; }

        /// <summary>
        /// Shares its name with RequestType.TravelOptions, unlike most pairs, which are plural
        /// forms of a singular request type.
        /// </summary>
        private Tuple<bool, DateTime> TravelOptions { get; set; }

        private Tuple<bool, DateTime> TravelPackages { get; set; }

        private Tuple<bool, DateTime> Users { get; set; }

        private Tuple<bool, DateTime> Customers { get; set; }

        /// <summary>
        /// Get reaches this pair through RequestType.CustomerHistory, and ConvertFrom fills its
        /// flag from the customers_history key.
        /// </summary>
        private Tuple<bool, DateTime> CustomersHistory { get; set; }

        private Tuple<bool, DateTime> Appointments { get; set; }

        private Tuple<bool, DateTime> Events { get; set; }

        private Tuple<bool, DateTime> Interventions { get; set; }

        private Tuple<bool, DateTime> InterventionAttachments { get; set; }

        private Tuple<bool, DateTime> InterventionEquipments { get; set; }

        private Tuple<bool, DateTime> Catalogs { get; set; }

        private Tuple<bool, DateTime> PartCategories { get; set; }

        /// <summary>
        /// Get returns this pair for RequestType.Part. For example, Outdated pairs true with the
        /// summary's Parts date.
        /// </summary>
        private Tuple<bool, DateTime> Parts { get; set; }

        private Tuple<bool, DateTime> PartCategoryPictures { get; set; }

        private Tuple<bool, DateTime> PartPictures { get; set; }

        private Tuple<bool, DateTime> InvoiceAttachments { get; set; }

        private Tuple<bool, DateTime> InvoiceItems { get; set; }

        private Tuple<bool, DateTime> Invoices { get; set; }

        private Tuple<bool, DateTime> InterventionReportAttachments { get; set; }

        private Tuple<bool, DateTime> InterventionReportItems { get; set; }

        private Tuple<bool, DateTime> InterventionReports { get; set; }

        private Tuple<bool, DateTime> Equipments { get; set; }

        private Tuple<bool, DateTime> EquipmentMarks { get; set; }

        private Tuple<bool, DateTime> EquipmentEnergies { get; set; }

        private Tuple<bool, DateTime> EquipmentCategories { get; set; }

        private Tuple<bool, DateTime> EquipmentTypes { get; set; }

        private Tuple<bool, DateTime> EquipmentAttachments { get; set; }

        /// <summary>
        /// Cleanup gets its own flag and date like the data kinds. Get returns it for
        /// RequestType.Cleanup, and ConvertFrom fills it from the cleanup key.
        /// </summary>
        private Tuple<bool, DateTime> Cleanup { get; set; }

        /// <summary>
        /// Returns the stored pair, not a copy, by switching on requestType. Most cases map a
        /// singular request type to a plural property; for example, RequestType.Equipment returns
        /// Equipments. A value with no case falls to default, which builds a new pair on each call.
        /// </summary>
        public Tuple<bool, DateTime> Get(RequestType requestType)
        {
            // There are thirty-five cases, one for each private pair. A new pair needs its own
            // case here and a line in both factories, or Get falls to default for it.
            switch (requestType)
            {
                case RequestType.GeneralSettings:
                    return GeneralSettings;
                case RequestType.PlanningSettings:
                    return PlanningSettings;
                case RequestType.InterventionType:
                    return InterventionTypes;
                case RequestType.CustomField:
                    return CustomFields;
                case RequestType.EventType:
                    return EventTypes;
                // The case order here differs from the property order, which has no effect because
                // each case returns directly.
                case RequestType.Intervention:
                    return Interventions;
                case RequestType.InterventionAttachment:
                    return InterventionAttachments;
                case RequestType.InterventionEquipment:
                    return InterventionEquipments;
                case RequestType.Customer:
                    return Customers;
                case RequestType.CustomerHistory:
                    return CustomersHistory;
                case RequestType.User:
                    return Users;
                case RequestType.Appointment:
                    return Appointments;
                case RequestType.Event:
                    return Events;
                case RequestType.Catalog:
                    return Catalogs;
                case RequestType.PartCategory:
                    return PartCategories;
                case RequestType.Part:
                    return Parts;
                case RequestType.PartCategoryPicture:
                    return PartCategoryPictures;
                case RequestType.PartPicture:
                    return PartPictures;
                case RequestType.ServiceDelivery:
                    return ServiceDeliveries;
                case RequestType.LaborPrice:
                    return LaborPrices;
                case RequestType.TravelOptions:
                    return TravelOptions;
                case RequestType.TravelPackage:
                    return TravelPackages;
                case RequestType.Invoice:
                    return Invoices;
                case RequestType.InvoiceItem:
                    return InvoiceItems;
                case RequestType.InvoiceAttachment:
                    return InvoiceAttachments;
                case RequestType.InterventionReport:
                    return InterventionReports;
                case RequestType.InterventionReportItem:
                    return InterventionReportItems;
                case RequestType.InterventionReportAttachment:
                    return InterventionReportAttachments;
                case RequestType.Equipment:
                    return Equipments;
                case RequestType.EquipmentAttachment:
                    return EquipmentAttachments;
                case RequestType.EquipmentMark:
                    return EquipmentMarks;
                case RequestType.EquipmentEnergy:
                    return EquipmentEnergies;
                case RequestType.EquipmentCategory:
                    return EquipmentCategories;
                case RequestType.EquipmentType:
                    return EquipmentTypes;
                case RequestType.Cleanup:
                    return Cleanup;
                default:
                    // Any RequestType without a case counts as outdated, with DateTime.MinValue,
                    // the earliest representable date, as its date.
                    return Tuple.Create(true, DateTime.MinValue);
            }
        }

        /// <summary>
        /// Builds an instance in which every kind is flagged outdated, each paired with the
        /// matching date from metadataSummary. For example, Get(RequestType.Part) on the result
        /// yields (true, the summary's Parts date). A null metadataSummary throws
        /// NullReferenceException at the first property read.
        /// </summary>
        public static IOutdatedData Outdated(IMetadataSummary metadataSummary)
        {
            // All thirty-five pairs are set here, so Get on the result never returns null for a
            // mapped type.
            var outdatedData = new OutdatedData
            {
                GeneralSettings = Tuple.Create(true, metadataSummary.GeneralSettings),
                PlanningSettings = Tuple.Create(true, metadataSummary.PlanningSettings),
                InterventionTypes = Tuple.Create(true, metadataSummary.InterventionTypes),
                CustomFields = Tuple.Create(true, metadataSummary.CustomFields),
                EventTypes = Tuple.Create(true, metadataSummary.EventTypes),
                ServiceDeliveries = Tuple.Create(true, metadataSummary.ServiceDeliveries),
                LaborPrices = Tuple.Create(true, metadataSummary.LaborPrices),
                TravelOptions = Tuple.Create(true, metadataSummary.TravelOptions),
                TravelPackages = Tuple.Create(true, metadataSummary.TravelPackages),
                Users = Tuple.Create(true, metadataSummary.Users),
                Customers = Tuple.Create(true, metadataSummary.Customers),
                CustomersHistory = Tuple.Create(true, metadataSummary.CustomersHistory),
                Appointments = Tuple.Create(true, metadataSummary.Appointments),
                Events = Tuple.Create(true, metadataSummary.Events),
                Interventions = Tuple.Create(true, metadataSummary.Interventions),
                InterventionAttachments = Tuple.Create(true, metadataSummary.InterventionAttachments),
                InterventionEquipments = Tuple.Create(true, metadataSummary.InterventionEquipments),
                Catalogs = Tuple.Create(true, metadataSummary.Catalogs),
                PartCategories = Tuple.Create(true, metadataSummary.PartCategories),
                Parts = Tuple.Create(true, metadataSummary.Parts),
                PartCategoryPictures = Tuple.Create(true, metadataSummary.PartCategoryPictures),
                PartPictures = Tuple.Create(true, metadataSummary.PartPictures),
                InvoiceAttachments = Tuple.Create(true, metadataSummary.InvoiceAttachments),
                InvoiceItems = Tuple.Create(true, metadataSummary.InvoiceItems),
                Invoices = Tuple.Create(true, metadataSummary.Invoices),
                InterventionReportItems = Tuple.Create(true, metadataSummary.InterventionReportItems),
                InterventionReportAttachments = Tuple.Create(true, metadataSummary.InterventionReportAttachments),
                InterventionReports = Tuple.Create(true, metadataSummary.InterventionReports),
                Equipments = Tuple.Create(true, metadataSummary.Equipments),
                EquipmentMarks = Tuple.Create(true, metadataSummary.EquipmentMarks),
                EquipmentEnergies = Tuple.Create(true, metadataSummary.EquipmentEnergies),
                EquipmentCategories = Tuple.Create(true, metadataSummary.EquipmentCategories),
                EquipmentTypes = Tuple.Create(true, metadataSummary.EquipmentTypes),
                EquipmentAttachments = Tuple.Create(true, metadataSummary.EquipmentAttachments),
                Cleanup = Tuple.Create(true, metadataSummary.Cleanup)
            };

            // Handed back as IOutdatedData, so callers see only the interface's members.
            return outdatedData;
        }

        /// <summary>
        /// Same shape as Outdated, except that each flag comes from the matching json property.
        /// Given the JSON defaults, a key missing from the reply still yields true, and only an
        /// explicit false marks a kind as current. For example, the reply {"parts": false} gives
        /// Get(RequestType.Part) = (false, the summary's Parts date), while every other kind stays
        /// true. A null metadataSummary or json throws NullReferenceException.
        /// </summary>
        public static IOutdatedData ConvertFrom(IMetadataSummary metadataSummary, OutdatedDataJson json)
        {
            // Each flag is copied without further checks. A json created with new
            // OutdatedDataJson() instead of by deserialization has every bool false, so all kinds
            // would come out current.
            var outdatedData = new OutdatedData
            {
                GeneralSettings = Tuple.Create(json.GeneralSettings, metadataSummary.GeneralSettings),
                PlanningSettings = Tuple.Create(json.PlanningSettings, metadataSummary.PlanningSettings),
                InterventionTypes = Tuple.Create(json.InterventionTypes, metadataSummary.InterventionTypes),
                CustomFields = Tuple.Create(json.CustomFields, metadataSummary.CustomFields),
                EventTypes = Tuple.Create(json.EventTypes, metadataSummary.EventTypes),
                ServiceDeliveries = Tuple.Create(json.ServiceDeliveries, metadataSummary.ServiceDeliveries),
                LaborPrices = Tuple.Create(json.LaborPrices, metadataSummary.LaborPrices),
                TravelOptions = Tuple.Create(json.TravelOptions, metadataSummary.TravelOptions),
                TravelPackages = Tuple.Create(json.TravelPackages, metadataSummary.TravelPackages),
                Users = Tuple.Create(json.Users, metadataSummary.Users),
                Customers = Tuple.Create(json.Customers, metadataSummary.Customers),
                CustomersHistory = Tuple.Create(json.CustomersHistory, metadataSummary.CustomersHistory),
                Appointments = Tuple.Create(json.Appointments, metadataSummary.Appointments),
                Events = Tuple.Create(json.Events, metadataSummary.Events),
                Interventions = Tuple.Create(json.Interventions, metadataSummary.Interventions),
                InterventionAttachments = Tuple.Create(json.InterventionAttachments, metadataSummary.InterventionAttachments),
                InterventionEquipments = Tuple.Create(json.InterventionEquipments, metadataSummary.InterventionEquipments),
                Catalogs = Tuple.Create(json.Catalogs, metadataSummary.Catalogs),
                PartCategories = Tuple.Create(json.PartCategories, metadataSummary.PartCategories),
                Parts = Tuple.Create(json.Parts, metadataSummary.Parts),
                PartCategoryPictures = Tuple.Create(json.PartCategoryPictures, metadataSummary.PartCategoryPictures),
                PartPictures = Tuple.Create(json.PartPictures, metadataSummary.PartPictures),
                InvoiceAttachments = Tuple.Create(json.InvoiceAttachments, metadataSummary.InvoiceAttachments),
                InvoiceItems = Tuple.Create(json.InvoiceItems, metadataSummary.InvoiceItems),
                Invoices = Tuple.Create(json.Invoices, metadataSummary.Invoices),
                InterventionReportAttachments = Tuple.Create(json.InterventionReportAttachments, metadataSummary.InterventionReportAttachments),
                InterventionReportItems = Tuple.Create(json.InterventionReportItems, metadataSummary.InterventionReportItems),
                InterventionReports = Tuple.Create(json.InterventionReports, metadataSummary.InterventionReports),
                Equipments = Tuple.Create(json.Equipments, metadataSummary.Equipments),
                EquipmentMarks = Tuple.Create(json.EquipmentMarks, metadataSummary.EquipmentMarks),
                EquipmentEnergies = Tuple.Create(json.EquipmentEnergies, metadataSummary.EquipmentEnergies),
                EquipmentCategories = Tuple.Create(json.EquipmentCategories, metadataSummary.EquipmentCategories),
                EquipmentTypes = Tuple.Create(json.EquipmentTypes, metadataSummary.EquipmentTypes),
                EquipmentAttachments = Tuple.Create(json.EquipmentAttachments, metadataSummary.EquipmentAttachments),
                Cleanup = Tuple.Create(json.Cleanup, metadataSummary.Cleanup)
            };

            // As in Outdated, all thirty-five pairs are set before the instance is returned.
            return outdatedData;
        }
    }
}
