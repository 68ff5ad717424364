/*
 * Normalizes the number once at construction: it keeps the TryTrim result, or string.Empty when
 * that result is null or empty. Label stays null here for subclasses to override.
 */
using Velvivio.Toolkit.Extensions;

namespace Velvivio.Model.Phone
{
    public abstract class PhoneNumberBase : IPhoneNumber
    {
        protected PhoneNumberBase(
            string phoneNumber = null)
        {
            PhoneNumber = phoneNumber.TryTrim().IsNullOrEmpty() ? string.Empty : phoneNumber.TryTrim();
        }

        public string PhoneNumber { get; }
        public virtual string Label { get; }
    }
}
