/*
 * A request linking an equipment id to an intervention id.
 */
using Velvivio.Model.HttpRequest.Base;

using System;

namespace Velvivio.Model.HttpRequest
{
    public interface IHttpInterventionEquipmentRequest : IHttpRequest
    {
        Guid EquipmentId { get; }

        Guid InterventionId { get; }
    }
}
