/*
 * An equipment energy entry: a nullable id and a name, with no export methods.
 */
using System;

namespace Velvivio.Model.Customer.Equipment
{
    public interface ICustomerEquipmentEnergyInfo
    {
        Guid? Id { get; }

        string Name { get; }
    }
}
