/*
 * Wraps a token's string value.
 */
namespace Velvivio.Model.Authentication
{
    public interface IAuthenticationToken
    {
        string Value { get; }
    }
}
