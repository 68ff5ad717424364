/*
 * Maps an intervention into the object used as the create request body. It returns that object
 * rather than a string, so PlanInterventionToCreateJson can nest it. Free-text fields are wrapped
 * in ValueJson, and type, status and priority each use their own wrapper class.
 */
using Velvivio.Model.Intervention.Type.Json;
using Velvivio.Model.Json;
using Velvivio.Toolkit.Extensions;
using Newtonsoft.Json;

namespace Velvivio.Model.Intervention.Json
{
    public class InterventionToCreateJson
    {
        [JsonProperty("intervention_id")] public string Id { get; set; }
        /// <summary>
        /// This is a string rather than a date, so its format comes from ToZeroUtc and not from the
        /// serializer's date settings.
        /// </summary>
        [JsonProperty("creation_date")] public string CreationDate { get; set; }
        [JsonProperty("owner_id")] public string OwnerId { get; set; }
        [JsonProperty("client_id")] public string ClientId { get; set; }
        [JsonProperty("customer_requests")] public ValueJson CustomerRequests { get; set; }
        [JsonProperty("internal_notes")] public ValueJson InternalNotes { get; set; }
        [JsonProperty("type")] public InterventionTypeSelectedJson Type { get; set; }
        [JsonProperty("status")] public InterventionStatusJson Status { get; set; }
        [JsonProperty("priority")] public InterventionPriorityJson Priority { get; set; }
        [JsonProperty("is_sms_notification_enabled")] public bool IsSmsNotificationEnabled { get; set; }
        [JsonProperty("is_synchronization_enabled")] public bool IsSynchronizationEnabled { get; set; }

        public static InterventionToCreateJson ToModel(IIntervention intervention, bool isSmsNotificationEnabled, bool isSynchronizationEnabled)
        {
            // Owner and Customer are dereferenced for their ids, so both must be set. The
            // ValueJson wrappers are always created, even when the requests or notes text is null.
            // Every key is written on each call, since no property here ignores nulls.
            return new InterventionToCreateJson
            {
                Id = intervention.Id.ToString(),
                CreationDate = intervention.CreationDate.ToZeroUtc(),
                OwnerId = intervention.Owner.Id.ToString(),
                ClientId = intervention.Customer.Id.ToString(),
                CustomerRequests = new ValueJson
                {
                    Value = intervention.CustomerRequests
                },
                InternalNotes = new ValueJson
                {
                    Value = intervention.InternalNotes
                },
                Type = new InterventionTypeSelectedJson(intervention.Type),
                Status = new InterventionStatusJson(intervention.Status),
                Priority = new InterventionPriorityJson(intervention.Priority),
                IsSmsNotificationEnabled = isSmsNotificationEnabled,
                IsSynchronizationEnabled = isSynchronizationEnabled
            };
        }
    }
}
