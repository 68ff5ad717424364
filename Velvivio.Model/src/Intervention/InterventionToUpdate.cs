/*
 * Describes a partial change to an existing intervention and serializes only the parts being
 * changed. One public constructor changes only the status. The other changes only the two text
 * fields. Both pass through the private constructor, which leaves the unused parts null or
 * Unknown.
 */
using Velvivio.Model.Intervention.Json;
using Velvivio.Model.Intervention.Status;
using Velvivio.Model.Intervention.Type;
using Velvivio.Model.Intervention.Type.Json;
using Velvivio.Model.Json;
using Newtonsoft.Json;

namespace Velvivio.Model.Intervention
{
	public class InterventionToUpdate : IInterventionToUpdate
	{
		/// <summary>
		/// Status-only change: the type and both text fields stay null, so ToJson sends them as
		/// null.
		/// </summary>
		public InterventionToUpdate(
			IIntervention originalIntervention,
			InterventionStatusEnum newStatus)
			: this(originalIntervention, null, newStatus, null, null)
		{ }

		/// <summary>
		/// Text-only change: the status is set to Unknown, which ToJson reads as "status not
		/// changed".
		/// </summary>
		public InterventionToUpdate(
			IIntervention originalIntervention,
			string customerRequests,
			string internalNotes)
			: this(originalIntervention, null, InterventionStatusEnum.Unknown, customerRequests, internalNotes)
		{ }

		private InterventionToUpdate(
			IIntervention intervention,
			IInterventionTypeSelected newType,
			InterventionStatusEnum newStatus,
			string customerRequests,
			string internalNotes
			)
		{
			Intervention = intervention;
			NewType = newType;
			NewStatus = newStatus;
			CustomerRequests = customerRequests;
			InternalNotes = internalNotes;
		}

		public IIntervention Intervention { get; }
		public IInterventionTypeSelected NewType { get; }
		public InterventionStatusEnum NewStatus { get; }
		public string CustomerRequests { get; }
		public string InternalNotes { get; }

		/// <summary>
		/// Each unchanged part is sent as null. Text fields and Type are null when they are null,
		/// and Status is null when it is Unknown. Example: new InterventionToUpdate(i, "leak",
		/// null) gives a CustomerRequests value, and InternalNotes, Type and Status are null.
		/// </summary>
		public string ToJson() => JsonConvert.SerializeObject(new InterventionToUpdateJson()
		{
			CustomerRequests = CustomerRequests == null ? null : new ValueJson { Value = CustomerRequests },
			InternalNotes = InternalNotes == null ? null : new ValueJson { Value = InternalNotes },
			Deadline = null,
			Type = NewType == null ? null : new InterventionTypeSelectedJson(NewType),
			Status = NewStatus == InterventionStatusEnum.Unknown ? null : new InterventionStatusJson(NewStatus),
		});
	}
}
