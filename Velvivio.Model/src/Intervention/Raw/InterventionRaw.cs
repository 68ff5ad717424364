/*
 * SQLite cache row for an intervention, storing every field as text or dates. Type holds the
 * selected type as JSON text. Status and Priority hold lowercase codes, and an unknown value is an
 * empty string. AppointmentIds holds a JSON array of ids. Status is indexed so rows can be
 * filtered by status.
 */
using System;
using Velvivio.Model.Cache;
using SQLite;

namespace Velvivio.Model.Intervention.Raw
{
	public class InterventionRaw : SQLiteObject
	{
		[PrimaryKey, Indexed]
		public string Id { get; set; }
		public DateTimeOffset CreationDate { get; set; }
		public string DisplayId { get; set; }
		public string OwnerId { get; set; }
		public string ServiceDeliveryId { get; set; }
		public string Type { get; set; }
		[Indexed]
		public string Status { get; set; }
		public string Priority { get; set; }
		public string CustomerRequests { get; set; }
		public string InternalNotes { get; set; }
		public string CustomContact { get; set; }
		public DateTimeOffset? DeadlineDate { get; set; }
		public string ClientId { get; set; }
		public string MaintenanceContractId { get; set; }
		public string AppointmentIds { get; set; }
		public DateTimeOffset? ReopenDate { get; set; }
	}
}
