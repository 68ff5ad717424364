/*
 * Event arguments that pass a list of extended map pins to handlers.
 */
using System;
using System.Collections.Generic;
using Velvivio.Model.Geocoding;

namespace Velvivio.ViewModel.Intervention.Event
{
    public class EventMapArgs : EventArgs
    {
        public EventMapArgs(IList<IPinExtended> pins)
        {
            Pins = pins;
        }

        public IList<IPinExtended> Pins { get; }
    }
}
