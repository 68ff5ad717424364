/*
 * Keeps the app's advanced display options in Xamarin.Essentials Preferences: eight switches and
 * one integer, each read and written on every access with no caching. Defaults differ by setting.
 * Catalog pictures, catalog filters, line details, favouring geolocation data and ended calendar
 * interventions start false. All scheduled tasks, all ended appointments and events start true.
 * The calendar view starts at 0.
 */
using Xamarin.Essentials;

namespace Velvivio.Toolkit.AppSettings
{
   public static class AdvancedSettings
    {
        private const string CatalogPictureViewEnabledKey = "catalog_picture_view_enabled";
        private const string CatalogFiltersEnabledKey = "catalog_filters_enabled";
        private const string ShowLineDetailsInDocumentsEnabledKey = "show_line_details_in_documents_enabled";
        private const string AlwaysFavorGeolocationDataKey = "always_favor_geolocation_data";
        /// <summary>
        /// The stored name ends in _enabled even though the constant does not. Renaming either side
        /// changes which stored value is read.
        /// </summary>
        private const string ShowAllScheduledTasksKey = "show_all_scheduled_tasks_enabled";
        private const string ShowAllAppointmentsEndedEnabledKey = "show_all_appointments_ended_enabled";
        private const string ShowEndedCalendarInterventionsKey = "show_ended_calendar_interventions_enabled";
        private const string ShowEventsKey = "show_events_enabled";
        private const string DefaultCalendarViewKey = "default_calendar_view";

        public static bool CatalogPictureViewEnabled
        {
            get => Preferences.Get(CatalogPictureViewEnabledKey, false);
            set => Preferences.Set(CatalogPictureViewEnabledKey, value);
        }

        public static bool CatalogFiltersEnabled
        {
            get => Preferences.Get(CatalogFiltersEnabledKey, false);
            set => Preferences.Set(CatalogFiltersEnabledKey, value);
        }

        public static bool ShowLineDetailsInDocumentsEnabled
        {
            get => Preferences.Get(ShowLineDetailsInDocumentsEnabledKey, false);
            set => Preferences.Set(ShowLineDetailsInDocumentsEnabledKey, value);
        }

        public static bool AlwaysFavorGeolocationData
        {
            get => Preferences.Get(AlwaysFavorGeolocationDataKey, false);
            set => Preferences.Set(AlwaysFavorGeolocationDataKey, value);
        }

        public static bool ShowAllScheduledTasksEnabled
        {
            // Starts true, unlike the catalog and document options above. A cleared or
            // never-written value therefore shows all scheduled tasks.
            get => Preferences.Get(ShowAllScheduledTasksKey, true);
            set => Preferences.Set(ShowAllScheduledTasksKey, value);
        }

        public static bool ShowAllAppointmentsEndedEnabled
        {
            get => Preferences.Get(ShowAllAppointmentsEndedEnabledKey, true);
            set => Preferences.Set(ShowAllAppointmentsEndedEnabledKey, value);
        }

        public static bool ShowEndedCalendarInterventionsEnabled
        {
            // Defaults to false while the related ShowAllAppointmentsEndedEnabled defaults to
            // true. The two are stored separately, and neither affects the other here.
            get => Preferences.Get(ShowEndedCalendarInterventionsKey, false);
            set => Preferences.Set(ShowEndedCalendarInterventionsKey, value);
        }

        public static bool ShowEventsEnabled
        {
            get => Preferences.Get(ShowEventsKey, true);
            set => Preferences.Set(ShowEventsKey, value);
        }

        public static int DefaultCalendarView
        {
            // Returns 0 until a value is stored. No range check is made, so any int that is set is
            // returned unchanged, and the reader must handle values it does not expect.
            get => Preferences.Get(DefaultCalendarViewKey, 0);
            set => Preferences.Set(DefaultCalendarViewKey, value);
        }
    }
}
