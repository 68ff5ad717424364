/*
 * Maps an intervention record read from JSON, matched by snake_case property names, and splits it
 * into local cache rows. ToRaw produces the main InterventionRaw row. ToCustomFieldsRaw produces a
 * separate row that holds the custom fields under the same intervention id. Inside the main row
 * the appointments list is reduced to its ids, and neither method uses the attachments or
 * equipment lists. Optional properties marked NullValueHandling.Ignore are left out when they are
 * null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velvivio.Model.Intervention.CustomField.Json;
using Velvivio.Model.Intervention.Raw;
using Velvivio.Model.Json;
using Newtonsoft.Json;

namespace Velvivio.Model.Intervention.Json
{
	public class InterventionConflictJson
	{
		[JsonProperty("intervention_id")]
		public string Id { get; set; }
		[JsonProperty("creation_date")]
		public DateTimeOffset CreationDate { get; set; }
		[JsonProperty("client_id")]
		public string ClientId { get; set; }
		[JsonProperty("owner_id", NullValueHandling = NullValueHandling.Ignore)]
		public string OwnerId { get; set; }
		[JsonProperty("service_delivery_id", NullValueHandling = NullValueHandling.Ignore)]
		public string ServiceDeliveryId { get; set; }
		[JsonProperty("display_id")]
		public string DisplayId { get; set; }
		[JsonProperty("status")]
		public InterventionStatusJson Status { get; set; }
		[JsonProperty("type")]
		public InterventionTypeSelectedRaw Type { get; set; }
		[JsonProperty("priority")]
		public InterventionPriorityJson Priority { get; set; }
		[JsonProperty("customer_requests")]
		public string CustomerRequests { get; set; }
		[JsonProperty("internal_notes")]
		public string InternalNotes { get; set; }
		[JsonProperty("custom_contact", NullValueHandling = NullValueHandling.Ignore)]
		public string CustomContact { get; set; }
		[JsonProperty("custom_fields")]
		public IList<InterventionCustomFieldJson> CustomFields { get; set; }
		[JsonProperty("deadline", NullValueHandling = NullValueHandling.Ignore)]
		public string Deadline { get; set; }
		[JsonProperty("maintenance_contract_id", NullValueHandling = NullValueHandling.Ignore)]
		public string MaintenanceContractId { get; set; }
		/// <summary>
		/// Nullable, so an absent or null reopen_date reads as null, not as a default date.
		/// </summary>
		[JsonProperty("reopen_date")]
		public DateTimeOffset? ReopenDate { get; set; }
		[JsonProperty("appointments")]
		public IList<InterventionAppointmentConflict> Appointments { get; set; }
		[JsonProperty("attachments")]
		public IList<InterventionAttachmentConflict> Attachments { get; set; }
		[JsonProperty("equipments")]
		public IList<InterventionEquipmentConflict> Equipments { get; set; }

		/// <summary>
		/// Stores all custom fields as one JSON string keyed by the intervention id. A null list
		/// serializes to the text "null".
		/// </summary>
		public InterventionCustomFieldsRaw ToCustomFieldsRaw() => new InterventionCustomFieldsRaw
		{
			InterventionId = Id,
			CustomFields = JsonConvert.SerializeObject(CustomFields)
		};

		/// <summary>
		/// Status and Priority must be non-null, because their Value is read directly. Appointments
		/// must be non-null, because Enumerable.Select throws on a null source. AppointmentIds
		/// becomes a JSON array of the appointment ids in list order, and an empty list gives "[]".
		/// </summary>
		public InterventionRaw ToRaw() => new InterventionRaw
		{
			Id = Id,
			CreationDate = CreationDate,
			DisplayId = DisplayId,
			OwnerId = OwnerId,
			ServiceDeliveryId = ServiceDeliveryId,
			Type = JsonConvert.SerializeObject(Type),
			Status = Status.Value,
			Priority = Priority.Value,
			CustomerRequests = CustomerRequests,
			InternalNotes = InternalNotes,
			CustomContact = CustomContact,
			ClientId = ClientId,
			MaintenanceContractId = MaintenanceContractId,
			AppointmentIds = JsonConvert.SerializeObject(Appointments.Select(a => a.Id)),
			ReopenDate = ReopenDate,
		};
	}
}
