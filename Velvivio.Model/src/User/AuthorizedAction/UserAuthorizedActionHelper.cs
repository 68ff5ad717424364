/*
 * Translates authorized-action code strings into UserAuthorizedActionEnum values. Each private
 * constant holds the exact snake_case text of one action. ToEnum compares its input against all of
 * them in a single switch and returns the enum member of the same name on a match. The comparison
 * is exact and case-sensitive. Any string without a matching constant, including null and the
 * empty string, yields Unknown instead of an exception. The constants and the switch are kept in
 * step by hand, 44 constants and 44 case lines, so a constant without a case line could never be
 * returned.
 */
namespace Velvivio.Model.User.AuthorizedAction
{
    public static class UserAuthorizedActionHelper
    {
        /// <summary>
        /// First group, 13 codes with no platform suffix: events and recurring events, invoices,
        /// intervention reports, proposals, reopening interventions and documents, and editing or
        /// deleting other collaborators' entries.
        /// </summary>
        const string ManageEvents = "manage_events";
        const string ManageRecurringEvents = "manage_recurring_events";
        const string ManageInvoices = "manage_invoices";
        /// <summary>
        /// The in_multi_repairmen codes are separate strings from their plain counterparts.
        /// validate_invoices_in_multi_repairmen maps only to ValidateInvoicesInMultiRepairmen,
        /// never to ManageInvoices or ViewInvoices.
        /// </summary>
        const string ValidateInvoicesInMultiRepairmen = "validate_invoices_in_multi_repairmen";
        const string ViewInvoices = "view_invoices";
        const string ManageInterventionReports = "manage_intervention_reports";
        const string ValidateInterventionReportsInMultiRepairmen = "validate_intervention_reports_in_multi_repairmen";
        const string ViewInterventionReports = "view_intervention_reports";
        const string ManageProposals = "manage_proposals";
        const string ReopenInterventions = "reopen_interventions";
        const string ReopenDocuments = "reopen_documents";
        const string EditEntriesOtherCollaborators = "edit_entries_other_collaborators";
        const string DeleteEntriesOtherCollaborators = "delete_entries_other_collaborators";
        /// <summary>
        /// Second group, 13 codes ending in _web: web access and settings access, then creating,
        /// managing and cancelling interventions, including the multi-repairmen cancel. It also
        /// covers validating other collaborators' entries and six per-section intervention edits.
        /// </summary>
        const string AccessWeb = "access_web";
        const string AccessSettingsWeb = "access_settings_web";
        const string CreateInterventionsWeb = "create_interventions_web";
        const string ManageInterventionsWeb = "manage_interventions_web";
        const string CancelInterventionsWeb = "cancel_interventions_web";
        const string CancelInterventionsInMultiRepairmenWeb = "cancel_interventions_in_multi_repairmen_web";
        const string ValidateEntriesOtherCollaboratorsWeb = "validate_entries_other_collaborators_web";
        /// <summary>
        /// Web editing is split by intervention section, six codes in all. The mobile group repeats
        /// five of them with a _mobile suffix but has no general-properties code, so that edit has
        /// only a web code in this mapping.
        /// </summary>
        const string EditGeneralPropertiesInterventionsWeb = "edit_general_properties_interventions_web";
        const string EditCustomerRequestsInterventionsWeb = "edit_customer_requests_interventions_web";
        const string EditInternalNotesInterventionsWeb = "edit_internal_notes_interventions_web";
        const string EditEquipmentsInterventionsWeb = "edit_equipments_interventions_web";
        const string EditAttachmentsInterventionsWeb = "edit_attachments_interventions_web";
        const string EditCustomFieldsInterventionsWeb = "edit_custom_fields_interventions_web";
        /// <summary>
        /// Third group, 18 codes ending in _mobile: mobile access, creating interventions and
        /// showing unaffected ones, and the lifecycle steps schedule, start, pause, put on hold,
        /// finish and cancel. It also covers cancelling appointments, both plain and
        /// multi-repairmen, five section edits and showing clients.
        /// </summary>
        const string AccessMobile = "access_mobile";
        const string CreateInterventionsMobile = "create_interventions_mobile";
        const string ShowUnaffectedInterventionsMobile = "show_unaffected_interventions_mobile";
        const string ScheduleInterventionsMobile = "schedule_interventions_mobile";
        const string StartInterventionsMobile = "start_interventions_mobile";
        const string PauseInterventionsMobile = "pause_interventions_mobile";
        const string PutOnHoldInterventionsMobile = "put_on_hold_interventions_mobile";
        const string FinishInterventionsMobile = "finish_interventions_mobile";
        const string CancelInterventionsMobile = "cancel_interventions_mobile";
        const string CancelInterventionsInMultiRepairmenMobile = "cancel_interventions_in_multi_repairmen_mobile";
        const string CancelAppointmentsMobile = "cancel_appointments_mobile";
        const string CancelAppointmentsInMultiRepairmenMobile = "cancel_appointments_in_multi_repairmen_mobile";
        const string EditCustomerRequestsInterventionsMobile = "edit_customer_requests_interventions_mobile";
        const string EditInternalNotesInterventionsMobile = "edit_internal_notes_interventions_mobile";
        const string EditEquipmentsInterventionsMobile = "edit_equipments_interventions_mobile";
        const string EditAttachmentsInterventionsMobile = "edit_attachments_interventions_mobile";
        const string EditCustomFieldsInterventionsMobile = "edit_custom_fields_interventions_mobile";
        const string ShowClientsMobile = "show_clients_mobile";
        /// <summary>
        /// Handles one code per call, so a list of codes needs one call per entry. Example:
        /// "cancel_appointments_mobile" returns CancelAppointmentsMobile.
        /// "Cancel_Appointments_Mobile", the same text with a leading space, and
        /// "cancel_appointments" without its suffix all return Unknown, because no trimming or case
        /// folding is done.
        /// </summary>
        public static UserAuthorizedActionEnum ToEnum(string authorizedAction)
        {
            switch (authorizedAction)
            {
                case ManageEvents: return UserAuthorizedActionEnum.ManageEvents;
                case ManageRecurringEvents: return UserAuthorizedActionEnum.ManageRecurringEvents;
                case ManageInvoices: return UserAuthorizedActionEnum.ManageInvoices;
                case ValidateInvoicesInMultiRepairmen: return UserAuthorizedActionEnum.ValidateInvoicesInMultiRepairmen;
                case ViewInvoices: return UserAuthorizedActionEnum.ViewInvoices;
                case ManageInterventionReports: return UserAuthorizedActionEnum.ManageInterventionReports;
                case ValidateInterventionReportsInMultiRepairmen: return UserAuthorizedActionEnum.ValidateInterventionReportsInMultiRepairmen;
                case ViewInterventionReports: return UserAuthorizedActionEnum.ViewInterventionReports;
                case ManageProposals: return UserAuthorizedActionEnum.ManageProposals;
                case ReopenInterventions: return UserAuthorizedActionEnum.ReopenInterventions;
                case ReopenDocuments: return UserAuthorizedActionEnum.ReopenDocuments;
                case EditEntriesOtherCollaborators: return UserAuthorizedActionEnum.EditEntriesOtherCollaborators;
                case DeleteEntriesOtherCollaborators: return UserAuthorizedActionEnum.DeleteEntriesOtherCollaborators;
                case AccessWeb: return UserAuthorizedActionEnum.AccessWeb;
                case AccessSettingsWeb: return UserAuthorizedActionEnum.AccessSettingsWeb;
                case CreateInterventionsWeb: return UserAuthorizedActionEnum.CreateInterventionsWeb;
                case ManageInterventionsWeb: return UserAuthorizedActionEnum.ManageInterventionsWeb;
                case CancelInterventionsWeb: return UserAuthorizedActionEnum.CancelInterventionsWeb;
                case CancelInterventionsInMultiRepairmenWeb: return UserAuthorizedActionEnum.CancelInterventionsInMultiRepairmenWeb;
                case ValidateEntriesOtherCollaboratorsWeb: return UserAuthorizedActionEnum.ValidateEntriesOtherCollaboratorsWeb;
                case EditGeneralPropertiesInterventionsWeb: return UserAuthorizedActionEnum.EditGeneralPropertiesInterventionsWeb;
                case EditCustomerRequestsInterventionsWeb: return UserAuthorizedActionEnum.EditCustomerRequestsInterventionsWeb;
                case EditInternalNotesInterventionsWeb: return UserAuthorizedActionEnum.EditInternalNotesInterventionsWeb;
                case EditEquipmentsInterventionsWeb: return UserAuthorizedActionEnum.EditEquipmentsInterventionsWeb;
                case EditAttachmentsInterventionsWeb: return UserAuthorizedActionEnum.EditAttachmentsInterventionsWeb;
                case EditCustomFieldsInterventionsWeb: return UserAuthorizedActionEnum.EditCustomFieldsInterventionsWeb;
                case AccessMobile: return UserAuthorizedActionEnum.AccessMobile;
                case CreateInterventionsMobile: return UserAuthorizedActionEnum.CreateInterventionsMobile;
                case ShowUnaffectedInterventionsMobile: return UserAuthorizedActionEnum.ShowUnaffectedInterventionsMobile;
                case ScheduleInterventionsMobile: return UserAuthorizedActionEnum.ScheduleInterventionsMobile;
                case StartInterventionsMobile: return UserAuthorizedActionEnum.StartInterventionsMobile;
                case PauseInterventionsMobile: return UserAuthorizedActionEnum.PauseInterventionsMobile;
                case PutOnHoldInterventionsMobile: return UserAuthorizedActionEnum.PutOnHoldInterventionsMobile;
                case FinishInterventionsMobile: return UserAuthorizedActionEnum.FinishInterventionsMobile;
                case CancelInterventionsMobile: return UserAuthorizedActionEnum.CancelInterventionsMobile;
                case CancelInterventionsInMultiRepairmenMobile: return UserAuthorizedActionEnum.CancelInterventionsInMultiRepairmenMobile;
                case CancelAppointmentsMobile: return UserAuthorizedActionEnum.CancelAppointmentsMobile;
                case CancelAppointmentsInMultiRepairmenMobile: return UserAuthorizedActionEnum.CancelAppointmentsInMultiRepairmenMobile;
                case EditCustomerRequestsInterventionsMobile: return UserAuthorizedActionEnum.EditCustomerRequestsInterventionsMobile;
                case EditInternalNotesInterventionsMobile: return UserAuthorizedActionEnum.EditInternalNotesInterventionsMobile;
                case EditEquipmentsInterventionsMobile: return UserAuthorizedActionEnum.EditEquipmentsInterventionsMobile;
                case EditAttachmentsInterventionsMobile: return UserAuthorizedActionEnum.EditAttachmentsInterventionsMobile;
                case EditCustomFieldsInterventionsMobile: return UserAuthorizedActionEnum.EditCustomFieldsInterventionsMobile;
                case ShowClientsMobile: return UserAuthorizedActionEnum.ShowClientsMobile;
                // Unknown covers every non-match alike, so the result alone cannot tell a null
                // code from a misspelt or unrecognised one. A list mapped entry by entry can hold
                // Unknown more than once.
                default: return UserAuthorizedActionEnum.Unknown;
            }
        }
    }
}
