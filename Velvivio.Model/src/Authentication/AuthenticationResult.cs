/*
 * Immutable outcome of an authentication attempt, built only through the three static factories
 * because the constructor is private. One copies success, read-only flag, token and error from a
 * request result, one builds a failure with an empty token, and one a success with an empty error.
 */
namespace Velvivio.Model.Authentication
{
    public class AuthenticationResult : IAuthenticationResult
    {
        public static IAuthenticationResult FromRequestResult(IRequestResult res) =>
            new AuthenticationResult(res.Success, res.IsReadonly, res.Token, res.Error);

        public static IAuthenticationResult CreateOnError(string error) =>
            new AuthenticationResult(false, false, string.Empty, error);

        public static IAuthenticationResult CreateOnSuccess(bool isReadonly, string token) =>
            new AuthenticationResult(true, isReadonly, token, string.Empty);

        private AuthenticationResult(bool isAuthenticated, bool isReadonly, string token, string error)
        {
            IsAuthenticated = isAuthenticated;
            IsReadonly = isReadonly;
            Token = token;
            Error = error;
        }

        public bool IsAuthenticated { get; }

        public bool IsReadonly { get; }

        public string Token { get; }

        public string Error { get; }
    }
}
