using System;
using Velvivio.Model.Intervention.Priority;
using Velvivio.Model.Intervention.Raw;
using Velvivio.Model.Intervention.Status;
using Velvivio.Model.Intervention.Type;
using Newtonsoft.Json;

namespace Velvivio.Service.Intervention
{
    public partial class InterventionService
    {
        /// <summary>
        /// Reads the text columns of a cached intervention row into typed values once, so the
        /// builders share one parse. Optional ids that are empty or not GUIDs become null.
        /// </summary>
        private readonly partial struct InterventionParsed
        {
            public InterventionParsed(InterventionRaw intervention)
            {
                Id = Guid.Parse(intervention.Id);
                DisplayId = intervention.DisplayId;
                OwnerId = Guid.TryParse(intervention.OwnerId, out var ownerId) ? ownerId : null;
                ServiceDeliveryId = Guid.TryParse(intervention.ServiceDeliveryId, out var serviceDeliveryId) ? serviceDeliveryId : null;
                MaintenanceContractId = Guid.TryParse(intervention.MaintenanceContractId, out var maintenanceContractId) ? maintenanceContractId : null;
                Type = new InterventionTypeSelected(JsonConvert.DeserializeObject<InterventionTypeSelectedRaw>(intervention.Type));
                Status = InterventionStatusHelper.ToEnum(intervention.Status);
                Priority = InterventionPriorityHelper.ToEnum(intervention.Priority);
                ClientId = Guid.Parse(intervention.ClientId);
                CreationDate = intervention.CreationDate.DateTime;
                ReopenDate = intervention.ReopenDate?.DateTime;
            }
        }
    }
}
