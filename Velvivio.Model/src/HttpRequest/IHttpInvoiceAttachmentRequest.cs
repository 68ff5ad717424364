/*
 * A request naming an attachment and the invoice it belongs to.
 */
using Velvivio.Model.HttpRequest.Base;

using System;

namespace Velvivio.Model.HttpRequest
{
    public interface IHttpInvoiceAttachmentRequest : IHttpRequest
    {
        Guid AttachmentId { get; }

        Guid InvoiceId { get; }
    }
}
