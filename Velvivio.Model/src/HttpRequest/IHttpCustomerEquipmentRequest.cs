/*
 * An equipment request with required equipment and customer ids, plus optional mark, type and
 * category ids.
 */
using Velvivio.Model.HttpRequest.Base;

using System;

namespace Velvivio.Model.HttpRequest
{
    public interface IHttpCustomerEquipmentRequest : IHttpRequest
    {
        Guid EquipmentId { get; }

        Guid CustomerId { get; }

        Guid? MarkId { get; }

        Guid? TypeId { get; }

        Guid? CategoryId { get; }
    }
}
