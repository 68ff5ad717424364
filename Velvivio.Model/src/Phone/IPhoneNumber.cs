/*
 * A phone number paired with its label, both read-only strings.
 */
namespace Velvivio.Model.Phone
{
    public interface IPhoneNumber
    {
        string PhoneNumber { get; }
        string Label { get; }
    }
}
