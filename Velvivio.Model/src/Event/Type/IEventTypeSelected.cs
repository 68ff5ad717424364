/*
 * The type chosen for an event: an id, a name, a color string and a display flag, exported as Raw.
 */
using Velvivio.Model.Event.Raw;

using System;

namespace Velvivio.Model.Event.Type
{
    public interface IEventTypeSelected
    {
        Guid Id { get; }

        string Name { get; }

        string Color { get; }

        bool IsDisplayed { get; }

        EventTypeSelectedRaw ToRaw();
    }
}
