/*
 * Stores one event type's identifier, name, color and mobile-display flag exactly as passed to the
 * constructor, exposing them through get-only properties for IEventType.
 */
using System;
using Diacritics.Extensions;

namespace Velvivio.Model.EventType
{
    /// <summary>
    /// Immutable event type; every value is fixed at construction.
    /// </summary>
    public class EventTypeModel : IEventType
    {
        public EventTypeModel(Guid id, string name, string color, bool isDisplayedOnMobile)
        {
            // Nothing is checked here, so a null name or color, or an empty Guid, is kept as
            // given.
            Id = id;
            Name = name;
            Color = color;
            IsDisplayedOnMobile = isDisplayedOnMobile;
        }

        public Guid Id { get; }

        public string Name { get; }
        public string Color { get; }
        public bool IsDisplayedOnMobile { get; }
    }
}
