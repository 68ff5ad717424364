using Velvivio.Model.HttpRequest.Base;
using Newtonsoft.Json;
using System;

namespace Velvivio.Model.HttpRequest
{
    /// <summary>
    /// Define an HTTP request used to handle interventions.
    /// </summary>
    public class HttpInterventionRequest : HttpRequestBase, IHttpInterventionRequest
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="HttpInterventionRequest"/> class.
        /// </summary>
        public HttpInterventionRequest()
        {
            // AppointmentId is nullable and is not set here, so it stays null unlike the two
            // Guid.Empty filters.
            CustomerId = Guid.Empty;
            InterventionId = Guid.Empty;
        }

        /// <summary>
        ///     Get or set the unique identifier of the filtered customer.
        /// </summary>
        [JsonProperty("customer_id")]
        public Guid CustomerId { get; set; }

        /// <summary>
        ///     Get or set the unique identifier of the filtered intervention.
        /// </summary>
        [JsonProperty("intervention_id")]
        public Guid InterventionId { get; set; }

        /// <summary>
        ///     Get or set the unique identifier of the filtered appointment.
        /// </summary>
        [JsonProperty("appointment_id")]
        public Guid? AppointmentId { get; set; }
    }
}
