/*
 * Data for a new intervention. It refers to the owner and the client by id rather than by object,
 * and holds requests, notes, type, status, priority, and SMS and synchronization flags. ToJson
 * serializes it. No member holds a display id, so ToRaw needs one passed in.
 */
using Velvivio.Model.Intervention.Priority;
using Velvivio.Model.Intervention.Raw;
using Velvivio.Model.Intervention.Status;
using Velvivio.Model.Intervention.Type;

using System;

namespace Velvivio.Model.Intervention
{
    public interface IInterventionToCreate
    {
        Guid Id { get; }

        DateTime CreationDate { get; }

        Guid OwnerId { get; }

        Guid ClientId { get; }

        string CustomerRequests { get; }

        string InternalNotes { get; }

        IInterventionTypeSelected Type { get; }

        InterventionStatusEnum Status { get; }

        InterventionPriorityEnum Priority { get; }

        bool IsSmsNotificationEnabled { get; }

        bool IsSynchronizationEnabled { get; }

        InterventionRaw ToRaw(string displayId);

        string ToJson();
    }
}
