using Velvivio.Model.HttpRequest.Base;
using Newtonsoft.Json;
using System;

namespace Velvivio.Model.HttpRequest
{
    /// <summary>
    /// Define an HTTP request used to handle customers.
    /// </summary>
    public class HttpCustomerRequest : HttpRequestBase, IHttpCustomerRequest
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="HttpCustomerRequest"/> class.
        /// </summary>
        public HttpCustomerRequest()
        {
            // Guid.Empty marks the customer filter as unset.
            CustomerId = Guid.Empty;
        }

        /// <summary>
        ///     Get or set the unique identifier of the filtered customer.
        /// </summary>
        [JsonProperty("customer_id")]
        public Guid CustomerId { get; set; }
    }
}
