/*
 * A request carrying the id of one equipment mark.
 */
using Velvivio.Model.HttpRequest.Base;

using System;

namespace Velvivio.Model.HttpRequest
{
    public interface IHttpCustomerEquipmentMarkRequest : IHttpRequest
    {
        Guid MarkId { get; }
    }
}
