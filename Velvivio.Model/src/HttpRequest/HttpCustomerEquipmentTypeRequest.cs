using Velvivio.Model.HttpRequest.Base;
using Newtonsoft.Json;
using System;

namespace Velvivio.Model.HttpRequest
{
    /// <summary>
    /// Define an HTTP request used to handle equipment types.
    /// </summary>
    public class HttpCustomerEquipmentTypeRequest : HttpRequestBase, IHttpCustomerEquipmentTypeRequest
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="HttpCustomerEquipmentTypeRequest"/> class.
        /// </summary>
        public HttpCustomerEquipmentTypeRequest()
        {
            // Both filters start as Guid.Empty, the unset value for this request.
            TypeId = Guid.Empty;
            MarkId = Guid.Empty;
        }

        /// <summary>
        ///     Get or set the unique identifier of the filtered type.
        /// </summary>
        [JsonProperty("type_id")]
        public Guid TypeId { get; set; }

        /// <summary>
        ///     Get or set the unique identifier of the filtered mark.
        /// </summary>
        [JsonProperty("mark_id")]
        public Guid MarkId { get; set; }
    }
}
