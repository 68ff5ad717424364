using Velvivio.Model.HttpRequest.Base;
using Newtonsoft.Json;
using System;

namespace Velvivio.Model.HttpRequest
{
    /// <summary>
    /// Define an HTTP request used to handle intervention equipments.
    /// </summary>
    public class HttpInterventionEquipmentRequest : HttpRequestBase, IHttpInterventionEquipmentRequest
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="HttpInterventionEquipmentRequest"/> class.
        /// </summary>
        public HttpInterventionEquipmentRequest()
        {
            // Both filters start as Guid.Empty, the unset value for this request.
            EquipmentId = Guid.Empty;
            InterventionId = Guid.Empty;
        }

        /// <summary>
        ///     Get or set the unique identifier of the filtered equipment.
        /// </summary>
        [JsonProperty("equipment_id")]
        public Guid EquipmentId { get; set; }

        /// <summary>
        ///     Get or set the unique identifier of the filtered intervention.
        /// </summary>
        [JsonProperty("intervention_id")]
        public Guid InterventionId { get; set; }
    }
}
