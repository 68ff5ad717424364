/*
 * Outcome of a registration attempt, built only through the two factories: an error result has
 * Success false and an empty message, a success result has Success true, the message and an empty
 * Error.
 */
namespace Velvivio.Model.Authentication
{
    public class RegisterResult : IRegisterResult
    {
        private RegisterResult(bool success, string message, string error)
        {
            Success = success;
            SuccessMessage = message;
            Error = error;
        }

        #region Create

        /// <summary>
        /// The error text is optional and defaults to an empty string.
        /// </summary>
        public static IRegisterResult CreateOnError(string error = "")
        {
            return new RegisterResult(false, string.Empty, error);
        }

        public static IRegisterResult CreateOnSuccess(string data)
        {
            return new RegisterResult(true, data, string.Empty);
        }

        #endregion

        #region Success & Error

        public bool Success { get; }
        public string SuccessMessage { get; }
        public string Error { get; }

        #endregion
    }
}
