/*
 * A report transfer request whose report, invoice and intervention ids can all be set after
 * creation.
 */
using Velvivio.Model.HttpRequest.Base;

using System;

namespace Velvivio.Model.HttpRequest
{
    public interface IHttpInterventionReportTransferRequest : IHttpRequest
    {
        Guid InterventionReportId { get; set; }

        Guid InvoiceId { get; set; }

        Guid InterventionId { get; set; }
    }
}
