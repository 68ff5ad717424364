/*
 * A request carrying a single customer id.
 */
using Velvivio.Model.HttpRequest.Base;

using System;

namespace Velvivio.Model.HttpRequest
{
    public interface IHttpCustomerRequest : IHttpRequest
    {
        Guid CustomerId { get; }
    }
}
