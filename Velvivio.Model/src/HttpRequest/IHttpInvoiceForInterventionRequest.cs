/*
 * An invoice request that also carries the intervention id the invoice is for.
 */
using Velvivio.Model.HttpRequest.Base;

using System;

namespace Velvivio.Model.HttpRequest
{
    public interface IHttpInvoiceForInterventionRequest : IHttpInvoiceRequest, IHttpRequest
    {
        Guid InterventionId { get; }
    }
}
