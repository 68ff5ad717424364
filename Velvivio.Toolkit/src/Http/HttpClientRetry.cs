/*
 * Runs send delegates under one shared Polly policy. The policy retries at most twice, waiting 1 s
 * and then 2 s. It retries only when the resolved IExceptionChecker judges the thrown exception a
 * communication failure.
 */
using Velvivio.Toolkit.Ioc;
using Polly;
using Polly.Retry;
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Velvivio.Toolkit.Http {
    public static class HttpClientRetry {
        /// <summary>
        /// Lazy defers resolving the checker until the first send, so Resolver.SetResolver must
        /// have run by then. The checker is resolved once and kept.
        /// </summary>
        private static readonly Lazy<AsyncRetryPolicy> Policy = new Lazy<AsyncRetryPolicy>(() =>
           Polly.Policy.Handle<Exception>(Resolver.Resolve<IExceptionChecker>().IsCommunicationException)
           .WaitAndRetryAsync(2, GetRetryDelay));

        public static async Task<IHttpResponseMessage> TrySendAsync(Func<Task<IHttpResponseMessage>> sendFunc) {
            return await Policy.Value.ExecuteAsync(sendFunc);
        }

        public static async Task<Stream> TrySendAsync(Func<Task<Stream>> sendFunc) {
            return await Policy.Value.ExecuteAsync(sendFunc);
        }

        /// <summary>
        /// Polly passes a 1-based retry number; any value other than 1 or 2 gives no wait.
        /// </summary>
        private static TimeSpan GetRetryDelay(int retryCount) {
            switch (retryCount) {
                case 1:
                    return TimeSpan.FromSeconds(1);
                case 2:
                    return TimeSpan.FromSeconds(2);
                default:
                    return TimeSpan.Zero;
            }
        }
    }
}
