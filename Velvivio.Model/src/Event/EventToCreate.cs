/*
 * Wraps an event and serializes what creating it needs: the event and user ids, the selected type,
 * the comment and both times passed through ToZeroUtc. Status and RecurrenceId are not part of
 * this payload.
 */
namespace Velvivio.Model.Event
{
    using Velvivio.Model.Event.Json;
    using Velvivio.Model.Event.Type.Json;
    using Velvivio.Toolkit.Extensions;

    using Newtonsoft.Json;

    public class EventToCreate : IEventToCreate
    {
        #region CONSTRUCTORS

        public EventToCreate(IEvent @event)
        {
            Event = @event;
        }
        #endregion

        public IEvent Event { get; }

        public string ToJson()
        {
            // Event.User must not be null, because its Id is read here.
            var json = new EventCreateJson()
            {
                EventId = Event.Id.ToString(),
                UserId = Event.User.Id.ToString(),
                Type = new EventTypeSelectedJson(Event.Type),
                Comment = Event.Comment,
                StartDateTime = Event.StartDateTime.ToZeroUtc(),
                EndDateTime = Event.EndDateTime.ToZeroUtc(),
            };
            return JsonConvert.SerializeObject(json);
        }
    }
}
