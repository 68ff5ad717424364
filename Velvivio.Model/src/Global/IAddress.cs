/*
 * Street, postal code, city and country code. It has long and short text forms for display and for
 * geolocation, plus AddressRaw export.
 */
using Velvivio.Model.Raw;

namespace Velvivio.Model.Global
{
    public interface IAddress
    {
        string ToLongReadableAddress();

        string ToShortReadableAddress();

        string ToLongGeolocateAddress();

        string ToShortGeolocateAddress();

        string Street { get; }

        string PostalCode { get; }

        string City { get; }

        string CountryCode { get; }

        AddressRaw ToRaw();
    }
}
