using Velvivio.Model.HttpRequest.Base;
using Newtonsoft.Json;
using System;

namespace Velvivio.Model.HttpRequest
{
    /// <summary>
    /// Define an HTTP request used to handle equipment marks.
    /// </summary>
    public class HttpCustomerEquipmentMarkRequest : HttpRequestBase, IHttpCustomerEquipmentMarkRequest
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="HttpCustomerEquipmentMarkRequest"/> class.
        /// </summary>
        public HttpCustomerEquipmentMarkRequest()
        {
            // Guid.Empty marks the mark filter as unset.
            MarkId = Guid.Empty;
        }

        /// <summary>
        ///     Get or set the unique identifier of the filtered mark.
        /// </summary>
        [JsonProperty("mark_id")]
        public Guid MarkId { get; set; }
    }
}
