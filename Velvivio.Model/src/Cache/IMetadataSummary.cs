/*
 * Lists one DateTime per cached data category, from settings and users to customers, appointments,
 * interventions, parts, invoices, reports and equipment, plus a Cleanup entry. Alongside them,
 * IsAllMin gives one flag for the whole summary and ToQuery returns it as a string.
 */
using System;

namespace Velvivio.Model.Cache
{
    public interface IMetadataSummary
    {
        DateTime GeneralSettings { get; }
        DateTime PlanningSettings { get; }
        DateTime InterventionTypes { get; }
        DateTime CustomFields { get; }
        DateTime EventTypes { get; }
        DateTime ServiceDeliveries { get; }
        DateTime LaborPrices { get; }
        DateTime TravelOptions { get; }
        DateTime TravelPackages { get; }
        DateTime Users { get; }
        DateTime Customers { get; }
        DateTime CustomersHistory { get; }
        DateTime Appointments { get; }
        DateTime Events { get; }
        DateTime Interventions { get; }
        DateTime InterventionAttachments { get; }
        DateTime InterventionEquipments { get; }
        DateTime Catalogs { get; }
        DateTime PartCategories { get; }
        DateTime Parts { get; }
        DateTime PartCategoryPictures { get; }
        DateTime PartPictures { get; }
        DateTime InvoiceAttachments { get; }
        DateTime InvoiceItems { get; }
        DateTime Invoices { get; }
        DateTime InterventionReportAttachments { get; }
        DateTime InterventionReportItems { get; }
        DateTime InterventionReports { get; }
        DateTime Equipments { get; }
        DateTime EquipmentMarks { get; }
        DateTime EquipmentEnergies { get; }
        DateTime EquipmentCategories { get; }
        DateTime EquipmentTypes { get; }
        DateTime EquipmentAttachments { get; }
        DateTime Cleanup { get; }

        bool IsAllMin { get; }

        string ToQuery();
    }
}
