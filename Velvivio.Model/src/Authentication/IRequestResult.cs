/*
 * Result of a request, carrying error text, a token, a read-only flag and success.
 */
namespace Velvivio.Model.Authentication
{
    public interface IRequestResult
    {
        string Error { get; }
        string Token { get; }
        bool IsReadonly { get; }
        bool Success { get; }
    }
}
