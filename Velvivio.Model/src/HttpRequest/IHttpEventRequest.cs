/*
 * A request carrying a single event id.
 */
using Velvivio.Model.HttpRequest.Base;

using System;

namespace Velvivio.Model.HttpRequest
{
    public interface IHttpEventRequest : IHttpRequest
    {
        Guid EventId { get; }
    }
}
