/*
 * A request tied to an appointment, carrying both the intervention id and the appointment id.
 */
using Velvivio.Model.HttpRequest.Base;

using System;

namespace Velvivio.Model.HttpRequest
{
    public interface IHttpAppointmentRequest : IHttpRequest
    {
        Guid InterventionId { get; }

        Guid AppointmentId { get; }
    }
}
