/*
 * Longitude and latitude as doubles, exported as LocationRaw or JSON.
 */
using Velvivio.Model.Raw;

namespace Velvivio.Model.Global
{
    public interface ILocation
    {
        double Longitude { get; }

        double Latitude { get; }

        LocationRaw ToRaw();

        string ToJson();
    }
}
