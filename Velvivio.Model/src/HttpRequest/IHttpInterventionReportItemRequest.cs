/*
 * A report item request carrying the item id, its report id and the intervention id.
 */
using Velvivio.Model.HttpRequest.Base;

using System;

namespace Velvivio.Model.HttpRequest
{
    public interface IHttpInterventionReportItemRequest : IHttpRequest
    {
        Guid InterventionReportId { get; }

        Guid InterventionId { get; }

        Guid InterventionReportItemId { get; }
    }
}
