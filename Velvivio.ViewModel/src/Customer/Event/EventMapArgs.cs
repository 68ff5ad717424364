/*
 * Event arguments that carry one map pin, set in the constructor and read-only from then on.
 */
using Velvivio.Model.Geocoding;
using System;

namespace Velvivio.ViewModel.Customer.Event
{
    public class EventMapArgs : EventArgs
    {
        public EventMapArgs(IPinExtended pin)
        {
            Pin = pin;
        }

        public IPinExtended Pin { get; private set; }
    }
}
