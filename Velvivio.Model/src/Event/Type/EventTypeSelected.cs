/*
 * Captures the event type chosen for an event, built either from its raw stored form or from a
 * full event type, and converts back to raw. The Guid is kept parsed and written back as a string
 * by ToRaw, so a raw value round-trips. IsDisplayed comes from IsDisplayedOnMobile when built from
 * a full event type.
 */
namespace Velvivio.Model.Event.Type
{
    using System;

    using Velvivio.Model.Event.Raw;
    using Velvivio.Model.EventType;

    public class EventTypeSelected : IEventTypeSelected
    {
        /// <summary>
        /// Guid.Parse throws on a null or malformed Id in the raw data.
        /// </summary>
        public EventTypeSelected(EventTypeSelectedRaw typeSelected)
            : this(Guid.Parse(typeSelected.Id), typeSelected.Name, typeSelected.Color, typeSelected.IsDisplayed)
        {
        }

        public EventTypeSelected(IEventType type)
            : this(type.Id, type.Name, type.Color, type.IsDisplayedOnMobile)
        {
        }

        private EventTypeSelected(Guid id, string name, string color, bool isDisplayed)
        {
            Id = id;
            Name = name;
            Color = color;
            IsDisplayed = isDisplayed;
        }

        public Guid Id { get; }

        public string Name { get; }

        public string Color { get; }

        public bool IsDisplayed { get; }

        public EventTypeSelectedRaw ToRaw()
        {
            return new EventTypeSelectedRaw
            {
                Id = Id.ToString(),
                Name = Name,
                Color = Color,
                IsDisplayed = IsDisplayed,
            };
        }
    }
}
