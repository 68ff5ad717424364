/*
 * A request carrying an invoice item id and its invoice id.
 */
using Velvivio.Model.HttpRequest.Base;

using System;

namespace Velvivio.Model.HttpRequest
{
    public interface IHttpInvoiceItemRequest : IHttpRequest
    {
        Guid InvoiceId { get; }

        Guid InvoiceItemId { get; }
    }
}
