/*
 * A request naming an attachment and its intervention report.
 */
using Velvivio.Model.HttpRequest.Base;

using System;

namespace Velvivio.Model.HttpRequest
{
    public interface IHttpInterventionReportAttachmentRequest : IHttpRequest
    {
        Guid AttachmentId { get; }

        Guid InterventionReportId { get; }
    }
}
