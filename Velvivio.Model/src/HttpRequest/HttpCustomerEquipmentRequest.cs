using Velvivio.Model.HttpRequest.Base;
using Newtonsoft.Json;
using System;

namespace Velvivio.Model.HttpRequest
{
    /// <summary>
    /// Define an HTTP request used to handle equipments.
    /// </summary>
    public class HttpCustomerEquipmentRequest : HttpRequestBase, IHttpCustomerEquipmentRequest
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="HttpCustomerEquipmentRequest"/> class.
        /// </summary>
        public HttpCustomerEquipmentRequest()
        {
            // Equipment and customer use Guid.Empty when unset, while mark, type and category are
            // nullable and use null. A check for an unset value must test the two groups
            // differently.
            EquipmentId = Guid.Empty;
            CustomerId = Guid.Empty;
            MarkId = null;
            TypeId = null;
            CategoryId = null;
        }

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

        /// <summary>
        ///     Get or set the unique identifier of the filtered mark.
        /// </summary>
        [JsonProperty("mark_id")]
        public Guid? MarkId { get; set; }

        /// <summary>
        ///     Get or set the unique identifier of the filtered type.
        /// </summary>
        [JsonProperty("type_id")]
        public Guid? TypeId { get; set; }


        /// <summary>
        ///     Get or set the unique identifier of the filtered category.
        /// </summary>
        [JsonProperty("category_id")]
        public Guid? CategoryId { get; set; }
    }
}
