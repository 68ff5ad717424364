/*
 * An invoice request with the invoice id and an AllowCachedRequests flag.
 */
using Velvivio.Model.HttpRequest.Base;

using System;

namespace Velvivio.Model.HttpRequest
{
    public interface IHttpInvoiceRequest : IHttpRequest
    {
        Guid InvoiceId { get; }

        bool AllowCachedRequests { get; }
    }
}
