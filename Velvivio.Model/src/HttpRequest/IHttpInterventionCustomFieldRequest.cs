/*
 * A custom field request keyed by the field's internal name and the intervention id.
 */
using Velvivio.Model.HttpRequest.Base;

using System;

namespace Velvivio.Model.HttpRequest
{
    public interface IHttpInterventionCustomFieldRequest : IHttpRequest
    {
        string InternalName { get; }

        Guid InterventionId { get; }
    }
}
