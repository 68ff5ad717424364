using Velvivio.Model.HttpRequest.Base;
using Newtonsoft.Json;
using System;

namespace Velvivio.Model.HttpRequest
{
    /// <summary>
    /// Define an HTTP request used to handle custom fields.
    /// </summary>
    public class HttpInterventionCustomFieldRequest : HttpRequestBase, IHttpInterventionCustomFieldRequest
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="HttpInterventionCustomFieldRequest"/> class.
        /// </summary>
        public HttpInterventionCustomFieldRequest()
        {
            // The internal name starts as an empty string rather than null, so it is serialized as
            // "" until it is set.
            InternalName = string.Empty;
            InterventionId = Guid.Empty;
        }

        /// <summary>
        ///     Get or set the internal name used by the intervention information template.
        /// </summary>
        [JsonProperty("internal_name")]
        public string InternalName { get; set; }

        /// <summary>
        ///     Get or set the unique identifier of the filtered intervention.
        /// </summary>
        [JsonProperty("intervention_id")]
        public Guid InterventionId { get; set; }
    }
}
