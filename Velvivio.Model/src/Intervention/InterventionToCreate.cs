/*
 * Holds the fixed values of an intervention that is about to be created, and turns them into two
 * forms: an InterventionRaw row for the local SQLite cache and a JSON request body. The
 * constructor copies each argument into a get-only property without checking it, so null strings
 * or a null Type are accepted. ToRaw needs a displayId from the caller because the object carries
 * none, while ToJson does not use one. Both methods read Type, so both throw when it is null.
 */
using System;
using Velvivio.Model.Intervention.Json;
using Velvivio.Model.Intervention.Priority;
using Velvivio.Model.Intervention.Raw;
using Velvivio.Model.Intervention.Status;
using Velvivio.Model.Intervention.Type;
using Velvivio.Model.Intervention.Type.Json;
using Velvivio.Model.Json;
using Velvivio.Toolkit.Extensions;
using Newtonsoft.Json;

namespace Velvivio.Model.Intervention
{
	public class InterventionToCreate : IInterventionToCreate
	{
		public InterventionToCreate(
		Guid id,
		DateTime creationDate,
		Guid ownerId,
		Guid clientId,
		string customerRequests,
		string internalNotes,
		IInterventionTypeSelected type,
		InterventionStatusEnum status,
		InterventionPriorityEnum priority,
		bool isSmsNotificationEnabled,
		bool isSynchronizationEnabled
		)
		{
			Id = id;
			CreationDate = creationDate;
			OwnerId = ownerId;
			ClientId = clientId;
			CustomerRequests = customerRequests;
			InternalNotes = internalNotes;
			Type = type;
			Status = status;
			Priority = priority;
			IsSmsNotificationEnabled = isSmsNotificationEnabled;
			IsSynchronizationEnabled = isSynchronizationEnabled;
		}

		public Guid Id { get; }
		public DateTime CreationDate { get; }
		public Guid OwnerId { get; }
		public Guid ClientId { get; }
		public string CustomerRequests { get; }
		public string InternalNotes { get; }
		public InterventionStatusEnum Status { get; }
		public IInterventionTypeSelected Type { get; }
		public InterventionPriorityEnum Priority { get; }
		public bool IsSmsNotificationEnabled { get; }
		public bool IsSynchronizationEnabled { get; }

		/// <summary>
		/// Builds the cache row. The Guids become strings. Type is stored as the JSON text of its
		/// raw form. Status and Priority become their lowercase codes, and an Unknown value becomes
		/// an empty string. DeadlineDate starts as null.
		/// </summary>
		public InterventionRaw ToRaw(string displayId) => new InterventionRaw
		{
			Id = Id.ToString(),
			CreationDate = CreationDate.ToOffsetWithoutTimezone(),
			OwnerId = OwnerId.ToString(),
			DisplayId = displayId,
			Type = JsonConvert.SerializeObject(Type.ToRaw()),
			Status = Status.AsString(),
			Priority = Priority.AsString(),
			CustomerRequests = CustomerRequests,
			InternalNotes = InternalNotes,
			DeadlineDate = null,
			ClientId = ClientId.ToString()
		};

		/// <summary>
		/// Unlike ToRaw, this form wraps the two text fields in ValueJson objects, converts the
		/// date with ToZeroUtc instead of ToOffsetWithoutTimezone, and includes both notification
		/// flags.
		/// </summary>
		public string ToJson() => JsonConvert.SerializeObject(new InterventionToCreateJson
		{
			Id = Id.ToString(),
			CreationDate = CreationDate.ToZeroUtc(),
			OwnerId = OwnerId.ToString(),
			ClientId = ClientId.ToString(),
			CustomerRequests = new ValueJson { Value = CustomerRequests },
			InternalNotes = new ValueJson { Value = InternalNotes },
			Type = new InterventionTypeSelectedJson(Type),
			Status = new InterventionStatusJson(Status),
			Priority = new InterventionPriorityJson(Priority),
			IsSmsNotificationEnabled = IsSmsNotificationEnabled,
			IsSynchronizationEnabled = IsSynchronizationEnabled
		});
	}
}
