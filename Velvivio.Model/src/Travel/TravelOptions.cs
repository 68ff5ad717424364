/*
 * Immutable travel options pairing a starting-point mode with an address. Both are set once in the
 * constructor, exposed read-only, and not checked for null.
 */
using Velvivio.Model.Global;
using Velvivio.Model.Travel.StartingPoint;

namespace Velvivio.Model.Travel
{
    public class TravelOptions : ITravelOptions
    {
        public TravelOptions(StartingPointEnum startingPoint, IAddress address)
        {
            StartingPoint = startingPoint;
            Address = address;
        }


        public StartingPointEnum StartingPoint { get; }
        public IAddress Address { get; }
    }
}
