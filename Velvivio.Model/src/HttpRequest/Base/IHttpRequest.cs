/*
 * Shared shape of the HTTP request interfaces below. It holds creation ticks, a RequestTypeEnum, a
 * base address, a settable RequestUrl, a Content body and a ToReadableRequest text.
 */
using System;

namespace Velvivio.Model.HttpRequest.Base
{
    public interface IHttpRequest
    {
        long CreationTicks { get; }

        RequestTypeEnum Type { get; }

        Uri BaseAddress { get; }

        string RequestUrl { get; set; }

        string Content { get; }

        bool CheckIfBodyEmpty { get; }

        string ToReadableRequest();
    }
}
