using Velvivio.Model.HttpRequest.Base;
using Newtonsoft.Json;
using System;

namespace Velvivio.Model.HttpRequest
{
    /// <summary>
    /// Define an HTTP request used to handle equipment attachments.
    /// </summary>
    public class HttpCustomerEquipmentAttachmentRequest : HttpRequestBase, IHttpCustomerEquipmentAttachmentRequest
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="HttpCustomerEquipmentAttachmentRequest"/> class.
        /// </summary>
        public HttpCustomerEquipmentAttachmentRequest()
        {
            // All three filters start as Guid.Empty, which is the "not set" value for this
            // request.
            AttachmentId = Guid.Empty;
            EquipmentId = Guid.Empty;
            CustomerId = Guid.Empty;
        }

        /// <summary>
        ///     Get or set the unique identifier of the filtered attachment.
        /// </summary>
        [JsonProperty("attachment_id")]
        public Guid AttachmentId { get; set; }

        /// <summary>
        ///     Get or set the unique identifier of the filtered equipment.
        /// </summary>
        [JsonProperty("equipment_id")]
        public Guid EquipmentId { get; set; }

        /// <summary>
        ///     Get or set the unique identifier of the filtered customer.
        /// </summary>
        [JsonProperty("customer_id")]
        public Guid CustomerId { get; set; }
    }
}
