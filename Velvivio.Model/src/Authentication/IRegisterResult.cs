/*
 * Outcome of a registration: a success flag with its message, or an error.
 */
namespace Velvivio.Model.Authentication
{
    public interface IRegisterResult
    {
        bool Success { get; }
        string SuccessMessage { get; }
        string Error { get; }
    }
}
