/*
 * Abstracts creating IHttpClient instances, each bound to a base address.
 */
using System;

namespace Velvivio.Toolkit.Http.Factory
{
    public interface IHttpClientFactory
    {
        IHttpClient Create(Uri baseAddress);
    }
}
