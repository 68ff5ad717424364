/*
 * An event type definition with a color string and a mobile display flag.
 */
using System;

namespace Velvivio.Model.EventType
{
    public interface IEventType
    {
        Guid Id { get; }

        string Name { get; }

        string Color { get; }

        bool IsDisplayedOnMobile { get; }
    }
}
