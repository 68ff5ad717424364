/*
 * Pairs an existing IIntervention with its new type, new status, customer requests and internal
 * notes, all serialized by ToJson.
 */
using Velvivio.Model.Intervention.Status;
using Velvivio.Model.Intervention.Type;

namespace Velvivio.Model.Intervention
{
    public interface IInterventionToUpdate
    {
        IIntervention Intervention { get; }

        IInterventionTypeSelected NewType { get; }

        InterventionStatusEnum NewStatus { get; }

        string CustomerRequests { get; }

        string InternalNotes { get; }

        string ToJson();
    }
}
