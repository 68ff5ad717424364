/*
 * An equipment attachment request, identified only by EquipmentId.
 */
using Velvivio.Model.HttpRequest.Base;

using System;

namespace Velvivio.Model.HttpRequest
{
    public interface IHttpCustomerEquipmentAttachmentRequest : IHttpRequest
    {
        Guid EquipmentId { get; }
    }
}
