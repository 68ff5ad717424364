/*
 * Holds a postal address, formats it for display or for geocoding lookups, and converts to and
 * from the raw form.
 */
namespace Velvivio.Model.Global
{
    using System.Text;

    using Velvivio.Model.Raw;
    using Velvivio.Toolkit.Extensions;

    public class Address : IAddress
    {
        #region CONSTRUCTORS

        public Address(string street, string postalCode, string city, string countryCode)
        {
            Street = street;
            PostalCode = postalCode;
            City = city;
            CountryCode = countryCode;
        }

        #endregion

        #region METHODS

        /// <summary>
        /// Gives the street on its own line, then postal code and city; an empty street leaves just
        /// the second line.
        /// </summary>
        public string ToLongReadableAddress()
        {
            var content = new StringBuilder();

            if (!Street.IsNullOrEmpty())
            {
                content.AppendLine(Street);
            }

            content.Append(ToShortReadableAddress());

            return content.ToString();
        }

        public string ToShortReadableAddress()
        {
            // Null parts concatenate as empty text, so a missing postal code gives " City" before
            // TryTrim runs.
            return (PostalCode + " " + City).TryTrim();
        }

        /// <summary>
        /// Joins the street to the rest with a comma and no space, so street S, postal code P and
        /// city C give "S,P C"; without a street only "P C" remains.
        /// </summary>
        public string ToLongGeolocateAddress()
        {
            if (Street.IsNullOrEmpty())
            {
                return ToShortGeolocateAddress();
            }
            return Street + "," + ToShortGeolocateAddress();
        }

        public string ToShortGeolocateAddress()
        {
            return (PostalCode + " " + City).TryTrim();
        }

        public string Street { get; }

        public string PostalCode { get; }

        public string City { get; }

        public string CountryCode { get; }

        public AddressRaw ToRaw()
        { 
            return new AddressRaw
            {
                Address = Street,
                ZipCode = PostalCode,
                City = City,
                CountryCode = CountryCode,
            };
        }

        /// <summary>
        /// Null input gives null. Street, zip code and city are trimmed, but the country code is
        /// kept as given.
        /// </summary>
        public static IAddress FromRaw(AddressRaw address)
        {
            if (address != null)
            {
                return new Address(address.Address.TryTrim(), address.ZipCode.TryTrim(), address.City.TryTrim(), address.CountryCode);
            }

            return null;
        }
        #endregion
    }
}
