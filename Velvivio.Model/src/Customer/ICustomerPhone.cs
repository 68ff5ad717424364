/*
 * Mobile and home phone numbers, each paired with its own country code string.
 */
using Velvivio.Model.Phone;

namespace Velvivio.Model.Customer
{
    public interface ICustomerPhone
    {
        IPhoneNumber MobilePhone { get; }

        string MobilePhoneCountryCode { get; }

        IPhoneNumber HomePhone { get; }

        string HomePhoneCountryCode { get; }
    }
}
