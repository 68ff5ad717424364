/*
 * A location with flags saying whether it is approximate or empty.
 */
using Velvivio.Model.Global;

namespace Velvivio.Model.Geocoding
{
    public interface ILocationExtended
    {
        ILocation Location { get; }

        bool IsApproximate { get; }

        bool IsEmpty { get; }
    }
}
