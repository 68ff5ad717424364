/*
 * Disposable HTTP response abstraction exposing the status, the reason phrase and an IHttpContent
 * body, so each instance should be disposed after use.
 */
using System;
using System.Net;

namespace Velvivio.Toolkit.Http
{
    public interface IHttpResponseMessage : IDisposable
    {
        bool IsSuccessStatusCode { get; }
        HttpStatusCode StatusCode { get; }
        IHttpContent Content { get; }
        string ReasonPhrase { get; }

        string ToReadableRequest();
    }
}
