using System.Threading.Tasks;
using Newtonsoft.Json;
using Velvivio.Model.Authentication;
using Velvivio.Toolkit;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.Http;

namespace Velvivio.Model.HttpRequest.Extensions
{
    /// <summary>
    /// Reads a command's reply: Right when the server accepted it, otherwise Left with the envelope,
    /// whose Status is the HTTP code, or the envelope's own code when a 2xx reply reports a failure.
    /// </summary>
    public static class HttpResponseMessageExtension
    {
        public static async Task<ILeft<HttpResult<T>>> ReadAs<T>(this IHttpResponseMessage response)
        {
            var result = await ReadEnvelope<HttpResult<T>>(response).ConfigureAwait(false);
            return result == null ? Either.Right<HttpResult<T>>() : Either.Left(result);
        }

        public static async Task<ILeft<HttpResult>> ReadAs(this IHttpResponseMessage response)
        {
            var result = await ReadEnvelope<HttpResult>(response).ConfigureAwait(false);
            return result == null ? Either.Right<HttpResult>() : Either.Left(result);
        }

        /// <summary>
        /// Null when the reply is a success.
        /// </summary>
        private static async Task<TResult> ReadEnvelope<TResult>(IHttpResponseMessage response) where TResult : HttpResult, new()
        {
            var body = response.Content == null ? null : await response.Content.ReadAsString().ConfigureAwait(false);
            TResult envelope = null;
            try
            {
                envelope = body.IsNullOrEmpty() ? null : JsonConvert.DeserializeObject<TResult>(body);
            }
            catch (JsonException)
            {
                // not an envelope
            }

            if (!response.IsSuccessStatusCode)
            {
                envelope ??= new TResult();
                envelope.Status = (int)response.StatusCode;
                envelope.IsSuccess = false;
                return envelope;
            }

            // A 2xx reply without an error code in its envelope is an acceptance.
            return envelope == null || envelope.IsSuccess || envelope.Status == 0 ? null : envelope;
        }
    }
}
