/*
 * Outcome of a login request, built only through the factories so the fields stay consistent: a
 * success carries the token and read-only flag with an empty Error.
 */
namespace Velvivio.Model.Authentication
{
    public class RequestResult : IRequestResult
    {
        private RequestResult(bool success, bool isReadonly, string token, string error)
        {
            Error = error;
            Token = token;
            Success = success;
            IsReadonly = isReadonly;
        }

        #region Create

        /// <summary>
        /// A failed request is never read-only and has an empty token, so callers should check
        /// Success before using either.
        /// </summary>
        public static RequestResult CreateOnError(string error = "")
        {
            return new RequestResult(false, false, string.Empty, error);
        }

        /// <summary>
        /// The token is stored as given with no check for null or empty.
        /// </summary>
        public static RequestResult CreateOnSuccess(bool isReadonly, string token)
        {
            return new RequestResult(true, isReadonly, token, string.Empty);
        }

        #endregion

        #region Success

        public bool Success { get; }

        #endregion

        #region Token

        public string Token { get; }

        #endregion

        #region Readonly

        public bool IsReadonly { get; }

        #endregion

        #region Error

        public string Error { get; }

        #endregion
    }
}
