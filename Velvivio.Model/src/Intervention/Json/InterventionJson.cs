/*
 * Deserialization target for a full intervention, and the source of two raw rows: the intervention
 * itself and its custom fields. Nested structures such as the type, custom contact, appointment
 * ids and custom fields are not split into columns. Each is serialized back into a single JSON
 * string, so the raw side must deserialize it again when reading. Both rows use Id as their key,
 * which ties the custom-fields row to its intervention.
 */
using System;
using System.Collections.Generic;
using Velvivio.Model.Customer.Raw;
using Velvivio.Model.Intervention.CustomField.Json;
using Velvivio.Model.Intervention.Raw;
using Newtonsoft.Json;

namespace Velvivio.Model.Intervention.Json
{
    public class InterventionJson
    {
        [JsonProperty("intervention_id")] public string Id { get; set; }
        [JsonProperty("creation_date")] public DateTimeOffset CreationDate { get; set; }
        [JsonProperty("display_id")] public string DisplayId { get; set; }
        [JsonProperty("owner_id")] public string OwnerId { get; set; }
        [JsonProperty("service_delivery_id")] public string ServiceDeliveryId { get; set; }
        [JsonProperty("intervention_type")] public InterventionTypeSelectedRaw Type { get; set; }
        /// <summary>
        /// Status and priority arrive here as plain strings, whereas the outgoing create and update
        /// bodies wrap them in objects with a value key.
        /// </summary>
        [JsonProperty("intervention_status")] public string Status { get; set; }
        [JsonProperty("intervention_priority")] public string Priority { get; set; }
        [JsonProperty("customer_requests")] public string CustomerRequests { get; set; }
        [JsonProperty("internal_notes")] public string InternalNotes { get; set; }
        [JsonProperty("custom_contact")] public ContactRaw CustomContact { get; set; }
        [JsonProperty("deadline_date")] public DateTimeOffset? DeadlineDate { get; set; }
        [JsonProperty("client_id")] public string ClientId { get; set; }
        [JsonProperty("maintenance_contract_id")] public string MaintenanceContractId { get; set; }
        [JsonProperty("appointment_ids")] public IList<string> AppointmentIds { get; set; }
        [JsonProperty("custom_fields")] public IList<InterventionCustomFieldJson> CustomFields { get; set; }
        [JsonProperty("reopen_date")] public DateTimeOffset? ReopenDate { get; set; }

        public InterventionRaw ToRaw()
        {
            // JsonConvert.SerializeObject turns a null object into the text "null", so a missing
            // type, custom contact or appointment list is stored as that four-letter string rather
            // than as a null column.
            return new InterventionRaw
            {
                Id = Id,
                CreationDate = CreationDate,
                DisplayId = DisplayId,
                OwnerId = OwnerId,
                ServiceDeliveryId = ServiceDeliveryId,
                Type = JsonConvert.SerializeObject(Type),
                Status = Status,
                Priority = Priority,
                CustomerRequests = CustomerRequests,
                InternalNotes = InternalNotes,
                CustomContact = JsonConvert.SerializeObject(CustomContact),
                DeadlineDate = DeadlineDate,
                ClientId = ClientId,
                MaintenanceContractId = MaintenanceContractId,
                AppointmentIds = JsonConvert.SerializeObject(AppointmentIds),
                ReopenDate = ReopenDate
            };
        }

        /// <summary>
        /// All custom fields go into one text value holding a JSON array; two fields, for example,
        /// become one string containing two objects with internal_name, name, value and
        /// is_displayed_on_mobile keys.
        /// </summary>
        public InterventionCustomFieldsRaw ToCustomFieldsRaw()
        {
            return new InterventionCustomFieldsRaw
            {
                InterventionId = Id,
                CustomFields = JsonConvert.SerializeObject(CustomFields)
            };
        }
    }
}
