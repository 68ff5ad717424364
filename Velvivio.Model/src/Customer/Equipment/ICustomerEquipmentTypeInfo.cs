/*
 * An equipment type with a nullable id, linked to a mark through a nullable MarkId, and exported
 * as JSON or Raw.
 */
using Velvivio.Model.Customer.Raw;

using System;

namespace Velvivio.Model.Customer.Equipment
{
    public interface ICustomerEquipmentTypeInfo
    {
        Guid? Id { get; }

        Guid? MarkId { get; }

        string Name { get; }

        string ToJson();

        CustomerEquipmentTypeInfoRaw ToRaw();
    }
}
