/*
 * Identifies menu entries: navigation pages, maintenance and account commands, and display or
 * customer-search toggles. The members have no explicit values, so they number from zero in
 * declaration order, and inserting one shifts every later value.
 */
namespace Velvivio.ViewModel
{
    public enum MenuItemIdentifierEnum
    {
        MyPlanning,
        MyCalendar,
        MyActivity,
        MyCustomers,
        MyCatalogs,
        Settings,
        Synchronize,
        CheckUpdates,
        Logs,
        AppSettings,
        Database,
        NetworkRequestCache,
        Cleanup,
        AdvancedSettings,
        About,
        Changelog,
        Logout,
        ShowEndedCalendarInterventionsEnabled,
        ShowEventsEnabled,
        CatalogPictureViewEnabled,
        CatalogFiltersEnabled,
        ShowLineDetailsInDocumentsEnabled,
        AlwaysFavorGeolocationData,
        CustomerSearchSettings,
        CustomerSearchPhoneNumberEnabled,
        CustomerSearchAddressEnabled,
        CustomerSearchCityEnabled,
        CustomerSearchZipCodeEnabled,
        CustomerSearchNameEnabled,
        CustomerSearchSimilarityEnabled
    }
}
