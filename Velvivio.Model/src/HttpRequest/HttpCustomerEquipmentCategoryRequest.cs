using Velvivio.Model.HttpRequest.Base;
using Newtonsoft.Json;
using System;

namespace Velvivio.Model.HttpRequest
{
    /// <summary>
    /// Define an HTTP request used to handle equipment categories.
    /// </summary>
    public class HttpCustomerEquipmentCategoryRequest : HttpRequestBase, IHttpCustomerEquipmentCategoryRequest
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="HttpCustomerEquipmentCategoryRequest"/> class.
        /// </summary>
        public HttpCustomerEquipmentCategoryRequest()
        {
            // Guid.Empty marks the category filter as unset.
            CategoryId = Guid.Empty;
        }

        /// <summary>
        ///     Get or set the unique identifier of the filtered category.
        /// </summary>
        [JsonProperty("category_id")]
        public Guid CategoryId { get; set; }
    }
}
