/*
 * Holds string keys for messaging, and each constant's value is spelled exactly as its name, so a
 * key reads the same in code and at runtime. Because these are const, their values are copied into
 * every caller at compile time, so changing one means rebuilding every dependent assembly. Two
 * constants with equal text would act as one key, so each new entry needs unique text.
 */
namespace Velvivio.Toolkit.Messaging

{
    public static class MessagingResources
    {
        /// <summary>
        /// Keys for the part manufacturer and for creating or updating a customer.
        /// </summary>
        public const string PART_MANUFACTURER = "PART_MANUFACTURER";
        public const string CREATE_CUSTOMER = "CREATE_CUSTOMER";
        public const string UPDATE_CUSTOMER = "UPDATE_CUSTOMER";

        /// <summary>
        /// These names match the three Bind/On pairs of IApplicationMessagingService.
        /// </summary>
        public const string NEW_TODO_TASKS = "NEW_TODO_TASKS";
        public const string NOTIFY_NEW_TODO_TASKS = "NOTIFY_NEW_TODO_TASKS";
        public const string UPDATE_READONLY_MODE_STATUS = "UPDATE_READONLY_MODE_STATUS";

        /// <summary>
        /// Keys for adding an appointment and for creating or updating an intervention.
        /// </summary>
        public const string APPOINTMENT_ADDED = "APPOINTMENT_ADDED";
        public const string CREATE_INTERVENTION = "CREATE_INTERVENTION";
        public const string UPDATE_INTERVENTION = "UPDATE_INTERVENTION";

        /// <summary>
        /// Keys to create, update or delete an event.
        /// </summary>
        public const string CREATE_EVENT = "CREATE_EVENT";
        public const string UPDATE_EVENT = "UPDATE_EVENT";
        public const string DELETE_EVENT = "DELETE_EVENT";

        /// <summary>
        /// Keys for content and invoice attachments; the CONFIRM key concerns the attachment name.
        /// </summary>
        public const string UPDATE_CONTENT_ATTACHMENT = "UPDATE_CONTENT_ATTACHMENT";
        public const string CONFIRM_INVOICE_ATTACHMENT_NAME = "CONFIRM_INVOICE_ATTACHMENT_NAME";
        public const string UPDATE_INVOICE_ATTACHMENT = "UPDATE_INVOICE_ATTACHMENT";
        public const string DELETE_INVOICE_ATTACHMENT = "DELETE_INVOICE_ATTACHMENT";

        /// <summary>
        /// Keys to add, update or reorder invoice items, plus setting the invoice payment.
        /// </summary>
        public const string ADD_INVOICE_ITEM = "ADD_INVOICE_ITEM";
        public const string UPDATE_INVOICE_ITEM = "UPDATE_INVOICE_ITEM";
        public const string REORDER_INVOICE_ITEMS = "REORDER_INVOICE_ITEMS";
        public const string SET_INVOICE_PAYMENT = "SET_INVOICE_PAYMENT";

        /// <summary>
        /// Keys to select, change or add a document item type.
        /// </summary>
        public const string DOCUMENT_SELECT_ITEM_TYPE = "DOCUMENT_SELECT_ITEM_TYPE";
        public const string DOCUMENT_CHANGE_ITEM_TYPE = "DOCUMENT_CHANGE_ITEM_TYPE";
        public const string DOCUMENT_ADD_ITEM_TYPE = "DOCUMENT_ADD_ITEM_TYPE";

        /// <summary>
        /// Keys for intervention report attachments, following the same pattern as the invoice
        /// attachment group above.
        /// </summary>
        public const string CONFIRM_INTERVENTION_REPORT_ATTACHMENT_NAME = "CONFIRM_INTERVENTION_REPORT_ATTACHMENT_NAME";
        public const string UPDATE_INTERVENTION_REPORT_ATTACHMENT = "UPDATE_INTERVENTION_REPORT_ATTACHMENT";
        public const string DELETE_INTERVENTION_REPORT_ATTACHMENT = "DELETE_INTERVENTION_REPORT_ATTACHMENT";

        /// <summary>
        /// Keys for intervention report items, following the invoice item group but with no payment
        /// key.
        /// </summary>
        public const string ADD_INTERVENTION_REPORT_ITEM = "ADD_INTERVENTION_REPORT_ITEM";
        public const string UPDATE_INTERVENTION_REPORT_ITEM = "UPDATE_INTERVENTION_REPORT_ITEM";
        public const string REORDER_INTERVENTION_REPORT_ITEMS = "REORDER_INTERVENTION_REPORT_ITEMS";

        public const string UPDATE_INTERVENTION_CUSTOM_FIELD = "UPDATE_INTERVENTION_CUSTOM_FIELD";

        /// <summary>
        /// Keys for equipment: create, update and delete, attachment handling, and a create/select
        /// pair each for mark, type and category.
        /// </summary>
        public const string CREATE_EQUIPMENT = "CREATE_EQUIPMENT";
        public const string UPDATE_EQUIPMENT = "UPDATE_EQUIPMENT";
        public const string DELETE_EQUIPMENT = "DELETE_EQUIPMENT";
        public const string DELETE_EQUIPMENT_ATTACHMENT = "DELETE_EQUIPMENT_ATTACHMENT";
        public const string CONFIRM_EQUIPMENT_ATTACHMENT_NAME = "CONFIRM_EQUIPMENT_ATTACHMENT_NAME";
        public const string CANCEL_EQUIPMENT_ATTACHMENT_NAME = "CANCEL_EQUIPMENT_ATTACHMENT_NAME";
        public const string CREATE_EQUIPMENT_MARK = "CREATE_EQUIPMENT_MARK";
        public const string SELECT_EQUIPMENT_MARK = "SELECT_EQUIPMENT_MARK";
        public const string CREATE_EQUIPMENT_TYPE = "CREATE_EQUIPMENT_TYPE";
        public const string SELECT_EQUIPMENT_TYPE = "SELECT_EQUIPMENT_TYPE";
        public const string CREATE_EQUIPMENT_CATEGORY = "CREATE_EQUIPMENT_CATEGORY";
        public const string SELECT_EQUIPMENT_CATEGORY = "SELECT_EQUIPMENT_CATEGORY";

        /// <summary>
        /// Keys to refresh or update the cache, and to request a cache update.
        /// </summary>
        public const string REFRESH_CACHE = "REFRESH_CACHE";
        public const string UPDATE_CACHE = "UPDATE_CACHE";
        public const string UPDATE_CACHE_REQUEST = "UPDATE_CACHE_REQUEST";

        public const string VALIDATE_SIGNATURE = "VALIDATE_SIGNATURE";

        /// <summary>
        /// Keys for running an asynchronous action and for changes in synchronization state.
        /// </summary>
        public const string DO_ASYNC_ACTION = "DO_ASYNC_ACTION";
        public const string SYNCHRONIZATION_STATE_CHANGED = "SYNCHRONIZATION_STATE_CHANGED";

        /// <summary>
        /// Keys for intervention attachments; unlike the equipment group, this group has no cancel
        /// entry.
        /// </summary>
        public const string UPDATE_INTERVENTION_ATTACHMENT = "UPDATE_INTERVENTION_ATTACHMENT";
        public const string DELETE_INTERVENTION_ATTACHMENT = "DELETE_INTERVENTION_ATTACHMENT";
        public const string CONFIRM_INTERVENTION_ATTACHMENT_NAME = "CONFIRM_INTERVENTION_ATTACHMENT_NAME";

        /// <summary>
        /// Keys to link or unlink equipment and an intervention.
        /// </summary>
        public const string LINK_INTERVENTION_EQUIPMENT = "LINK_INTERVENTION_EQUIPMENT";
        public const string UNLINK_INTERVENTION_EQUIPMENT = "UNLINK_INTERVENTION_EQUIPMENT";
    }
}
