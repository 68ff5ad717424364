/*
 * Home variant of a phone number. Label puts the localized home word in parentheses after the
 * number, and it returns an empty string when no number is set, never a bare " ()".
 */
using Velvivio.Resource;
using Velvivio.Toolkit.Extensions;

namespace Velvivio.Model.Phone
{
    public class HomePhoneNumber : PhoneNumberBase
    {
        public HomePhoneNumber() : base()
        {
        }

        public HomePhoneNumber(
            string phoneNumber)
            : base(phoneNumber)
        {
        }

        public override string Label
        {
            get => !PhoneNumber.IsNullOrEmpty() ? $"{PhoneNumber} ({AppResources.Home})" : string.Empty;
        }
    }
}
