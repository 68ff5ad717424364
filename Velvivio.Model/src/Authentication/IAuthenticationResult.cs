/*
 * Outcome of an authentication attempt: success flag, read-only flag, optional token and error.
 */
namespace Velvivio.Model.Authentication
{
    public interface IAuthenticationResult
    {
        bool IsAuthenticated { get; }
        bool IsReadonly { get; }
        string? Token { get; }
        string Error { get; }
    }
}
