using Velvivio.Model.HttpRequest.Base;
using Newtonsoft.Json;
using System;

namespace Velvivio.Model.HttpRequest
{
    /// <summary>
    /// Define an HTTP request used to handle appointments.
    /// </summary>
    public class HttpAppointmentRequest : HttpRequestBase, IHttpAppointmentRequest
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="HttpAppointmentRequest"/> class.
        /// </summary>
        public HttpAppointmentRequest()
        {
            // Guid.Empty is the default meaning no filter on that identifier; Guid is a value type
            // and cannot be null.
            AppointmentId = Guid.Empty;
            InterventionId = Guid.Empty;
        }

        /// <summary>
        ///     Get or set the unique identifier of the filtered appointment.
        /// </summary>
        [JsonProperty("appointment_id")]
        public Guid AppointmentId { get; set; }

        /// <summary>
        ///     Get or set the unique identifier of the filtered intervention.
        /// </summary>
        [JsonProperty("intervention_id")]
        public Guid InterventionId { get; set; }
    }
}
