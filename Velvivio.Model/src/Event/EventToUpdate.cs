/*
 * Describes a partial update of an existing event and serializes only the field being changed.
 * Each public constructor sets one change, either a status or a comment, and ToJson writes null
 * for the rest.
 */
namespace Velvivio.Model.Event
{
    using Velvivio.Model.Event.Json;
    using Velvivio.Model.Event.Status;
    using Velvivio.Model.Event.Type;
    using Velvivio.Model.Event.Type.Json;

    using Newtonsoft.Json;

    public class EventToUpdate : IEventToUpdate
    {
        /// <summary>
        /// Status-only update: Comment stays null and NewType is null.
        /// </summary>
        public EventToUpdate(IEvent originalEvent, EventStatusEnum newStatus)
            : this(originalEvent, null, newStatus, null)
        {
        }

        /// <summary>
        /// Comment-only update: the status is set to Unknown, which ToJson turns into a null
        /// status.
        /// </summary>
        public EventToUpdate(IEvent originalEvent, string comment)
            : this(originalEvent, null, EventStatusEnum.Unknown, comment)
        {
        }

        /// <summary>
        /// Both public constructors pass a null type, so these paths never send a type change.
        /// </summary>
        private EventToUpdate(IEvent @event, IEventTypeSelected newType, EventStatusEnum newStatus, string comment)
        {
            Event = @event;
            NewType = newType;
            NewStatus = newStatus;
            Comment = comment;
        }

        public IEvent Event { get; }

        public IEventTypeSelected NewType { get; }

        public EventStatusEnum NewStatus { get; }

        public string Comment { get; }

        public string ToJson()
        {
            // RecurrenceId is read from the event when this runs, not when the object was built.
            // An occurrence still linked to a series therefore gets a target type that limits the
            // change to that single occurrence.
            var json = new EventUpdateJson()
            {
                Type = NewType == null ? null : new EventTypeSelectedJson(NewType),
                Status = NewStatus == EventStatusEnum.Unknown ? null : new EventStatusJson(NewStatus),
                Comment = Comment,
                TargetType = Event.RecurrenceId is null ? null : EventRecurrenceTargetTypeEnum.OnlyHim.AsString(),
            };
            return JsonConvert.SerializeObject(json);
        }
    }
}
