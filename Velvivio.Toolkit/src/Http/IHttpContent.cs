/*
 * Abstracts a response body: its declared media type, plus asynchronous typed or raw-text reads.
 */
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace Velvivio.Toolkit.Http
{
    public interface IHttpContent
    {
        MediaTypeHeaderValue ContentType { get; }
        Task<T> ReadAs<T>() where T : class;
        Task<string> ReadAsString();
    }
}
