/*
 * An intervention report request with report and intervention ids and an AllowCachedRequests flag.
 */
using Velvivio.Model.HttpRequest.Base;

using System;

namespace Velvivio.Model.HttpRequest
{
    public interface IHttpInterventionReportRequest : IHttpRequest
    {
        Guid InterventionReportId { get; }

        Guid InterventionId { get; }

        bool AllowCachedRequests { get; }
    }
}
