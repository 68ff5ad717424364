/*
 * Wraps an IEvent that is to be created and serializes it with ToJson.
 */
namespace Velvivio.Model.Event
{
    public interface IEventToCreate
    {
        IEvent Event { get; }

        string ToJson();
    }
}
