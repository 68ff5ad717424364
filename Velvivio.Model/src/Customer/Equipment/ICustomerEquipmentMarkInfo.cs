/*
 * An equipment mark with a nullable id and a name, exported as JSON or in its Raw form.
 */
using Velvivio.Model.Customer.Raw;

using System;

namespace Velvivio.Model.Customer.Equipment
{
    public interface ICustomerEquipmentMarkInfo
    {
        Guid? Id { get; }

        string Name { get; }

        string ToJson();

        CustomerEquipmentMarkInfoRaw ToRaw();
    }
}
