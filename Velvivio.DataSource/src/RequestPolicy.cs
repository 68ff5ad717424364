using System;
using System.Threading.Tasks;
using Polly;

namespace Velvivio.DataSource
{
    /// <summary>
    /// Retry policies shared by the requests.
    /// </summary>
    public static class RequestPolicy
    {
        /// <summary>
        /// When a result is unauthorized, asks refreshToken for a new token (a login with the stored
        /// credentials), puts it in the context under "token", where the delegates read it, and runs
        /// the delegate once more.
        /// </summary>
        public static IAsyncPolicy<T> RefreshTokenPolicy<T>(Func<T, bool> isUnauthorized, Func<Task<string>> refreshToken)
            => Policy
                .HandleResult(isUnauthorized)
                .RetryAsync(1, async (outcome, retryCount, context) => context["token"] = await refreshToken().ConfigureAwait(false));
    }
}
