/*
 * An equipment type request carrying both the type id and its mark id, neither of them optional.
 */
using Velvivio.Model.HttpRequest.Base;

using System;

namespace Velvivio.Model.HttpRequest
{
    public interface IHttpCustomerEquipmentTypeRequest : IHttpRequest
    {
        Guid MarkId { get; }

        Guid TypeId { get; }
    }
}
