/*
 * Contact details, the type of IIntervention.Contact. It holds an address, a map location, home
 * and mobile numbers each with a separate country code string, an email and a readable name. It
 * converts to ContactRaw.
 */
using Velvivio.Model.Customer.Raw;
using Velvivio.Model.Global;
using Velvivio.Model.Phone;

namespace Velvivio.Model.Customer
{
    public interface IContact
    {
        IAddress Address { get; }

        ILocation Location { get; }

        IPhoneNumber HomePhoneNumber { get; }

        string HomePhoneCountryCode { get; }

        IPhoneNumber MobilePhoneNumber { get; }

        string MobilePhoneCountryCode { get; }

        string Email { get; }

        string ReadableName { get; }

        ContactRaw ToRaw();
    }
}
