/*
 * An intervention request with intervention and customer ids and an optional appointment id.
 */
using Velvivio.Model.HttpRequest.Base;

using System;

namespace Velvivio.Model.HttpRequest
{
    public interface IHttpInterventionRequest : IHttpRequest
    {
        Guid InterventionId { get; }

        Guid CustomerId { get; }

        Guid? AppointmentId { get; }
    }
}
