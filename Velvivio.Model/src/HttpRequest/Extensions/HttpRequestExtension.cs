using Velvivio.Model.HttpRequest.Base;
using Velvivio.Toolkit.Http;
using Velvivio.Toolkit.Http.Factory;
using Velvivio.Resource;
using System.Threading.Tasks;

namespace Velvivio.Model.HttpRequest.Extensions
{
    /// <summary>
    /// The default HTTP request extension.
    /// </summary>
    public static class HttpRequestExtension
    {
        /// <summary>
        /// Execute the HTTP request using the default HTTP client factory.
        /// </summary>
        /// <param name="httpRequest">The HTTP request to execute.</param>
        /// <param name="httpClientFactory">The HTTP client factory.</param>
        /// <param name="token">An optional token to use.</param>
        /// <returns>The response from the HTTP request.</returns>
        public static async Task<IHttpResponseMessage> Execute(this IHttpRequest httpRequest, IHttpClientFactory httpClientFactory, string token)
        {
            using IHttpClient httpClient = httpClientFactory.Create(httpRequest.BaseAddress);

            // The default timeout is set first. Only compressed posts (PostCompressed and Upload)
            // replace it with the longer file timeout.
            httpClient.Timeout = Configuration.RequestTimeout;

            // Add an optional token in the headers.
            httpClient.SetAuthorization("Bearer", token);

            // Json based request.
            httpClient.AddAccept("application/json");

            // Every request is sent with the JSON accept header and the bearer token, whatever its
            // type.
            switch (httpRequest.Type)
            {
                case RequestTypeEnum.Post:
                case RequestTypeEnum.Create:
                    return await httpClient.PostAsync(httpRequest.RequestUrl, httpRequest.Content);
                case RequestTypeEnum.PostCompressed:
                case RequestTypeEnum.Upload:
                    // The file timeout must be set before the call starts; a change made
                    // afterwards would not apply to this request.
                    httpClient.Timeout = Configuration.FileRequestTimeout;
                    return await httpClient.PostCompressedAsync(httpRequest.RequestUrl, httpRequest.Content);
                case RequestTypeEnum.Patch:
                    return await httpClient.PatchAsync(httpRequest.RequestUrl, httpRequest.Content);
                case RequestTypeEnum.Put:
                case RequestTypeEnum.Update:
                    return await httpClient.PutAsync(httpRequest.RequestUrl, httpRequest.Content);
                case RequestTypeEnum.Delete:
                    // The content is passed on a delete as well, so a delete request can carry a
                    // body.
                    return await httpClient.DeleteAsync(httpRequest.RequestUrl, httpRequest.Content);
                default:
                    // Unknown and any other unsupported type are never sent. A wrapper built from
                    // the request information is returned instead, and no exception is thrown.
                    return new HttpResponseMessageWrapper(new HttpClientInformation(
                        httpRequest.Type.ToString(), httpRequest.RequestUrl, httpRequest.Content));

            }
        }
    }
}
