/*
 * Permissions a user can hold, split by the existing comments into general, web and mobile
 * actions; IUser exposes them as a list.
 */
using System.ComponentModel.DataAnnotations;
using Velvivio.Toolkit.Attributes;

namespace Velvivio.Model.User.AuthorizedAction
{
    /// <summary>
    /// No member has an explicit value, so each number is its position: ManageEvents is 1,
    /// AccessWeb 14, AccessMobile 27 and ShowClientsMobile 44. Inserting a member shifts every
    /// number after it.
    /// </summary>
    public enum UserAuthorizedActionEnum
    {
        /// <summary>
        /// Unknown is 0, so an uninitialized action reads as Unknown rather than as a real
        /// permission.
        /// </summary>
        Unknown,

        //General
        ManageEvents,
        ManageRecurringEvents,
        ManageInterventionReports,
        ValidateInterventionReportsInMultiRepairmen,
        ViewInterventionReports,
        ManageInvoices,
        ValidateInvoicesInMultiRepairmen,
        ViewInvoices,
        ManageProposals,
        ReopenInterventions,
        ReopenDocuments,
        EditEntriesOtherCollaborators,
        DeleteEntriesOtherCollaborators,

        //Web
        AccessWeb,
        /// <summary>
        /// Web actions run from AccessWeb (14) to EditCustomFieldsInterventionsWeb (26); adding one
        /// here renumbers every mobile action.
        /// </summary>
        AccessSettingsWeb,
        CreateInterventionsWeb,
        ManageInterventionsWeb,
        CancelInterventionsWeb,
        CancelInterventionsInMultiRepairmenWeb,
        ValidateEntriesOtherCollaboratorsWeb,
        EditGeneralPropertiesInterventionsWeb,
        EditCustomerRequestsInterventionsWeb,
        EditInternalNotesInterventionsWeb,
        EditEquipmentsInterventionsWeb,
        EditAttachmentsInterventionsWeb,
        EditCustomFieldsInterventionsWeb,

        //Mobile
        AccessMobile,
        /// <summary>
        /// Mobile actions run from AccessMobile (27) to ShowClientsMobile (44).
        /// </summary>
        CreateInterventionsMobile,
        ScheduleInterventionsMobile,
        ShowUnaffectedInterventionsMobile,
        StartInterventionsMobile,
        PauseInterventionsMobile,
        PutOnHoldInterventionsMobile,
        FinishInterventionsMobile,
        CancelInterventionsMobile,
        CancelInterventionsInMultiRepairmenMobile,
        CancelAppointmentsMobile,
        CancelAppointmentsInMultiRepairmenMobile,
        EditCustomerRequestsInterventionsMobile,
        EditInternalNotesInterventionsMobile,
        EditEquipmentsInterventionsMobile,
        EditAttachmentsInterventionsMobile,
        EditCustomFieldsInterventionsMobile,
        ShowClientsMobile
    }
}
