/*
 * A request carrying the id of one equipment category.
 */
using Velvivio.Model.HttpRequest.Base;

using System;

namespace Velvivio.Model.HttpRequest
{
    public interface IHttpCustomerEquipmentCategoryRequest : IHttpRequest
    {
        Guid CategoryId { get; }
    }
}
