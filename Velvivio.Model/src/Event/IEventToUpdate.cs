/*
 * Pairs an existing IEvent with its new type, new status and comment, all serialized by ToJson.
 */
using Velvivio.Model.Event.Status;
using Velvivio.Model.Event.Type;

namespace Velvivio.Model.Event
{
    public interface IEventToUpdate
    {
        IEvent Event { get; }

        IEventTypeSelected NewType { get; }

        EventStatusEnum NewStatus { get; }

        string Comment { get; }

        string ToJson();
    }
}
