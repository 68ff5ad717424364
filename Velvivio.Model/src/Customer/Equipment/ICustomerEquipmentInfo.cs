/*
 * Read-only record of a customer's equipment. Id and ClientId are required, while the mark, type,
 * category and energy links are optional. It also holds power, reference, installation and support
 * details. Duplicate takes a new name and returns another ICustomerEquipmentInfo, and ToJson takes
 * an isCreation flag.
 */
using Velvivio.Model.Customer.Raw;
using Velvivio.Toolkit.Types;

using System;

namespace Velvivio.Model.Customer.Equipment
{
    public interface ICustomerEquipmentInfo
    {
        Guid Id { get; }

        Guid ClientId { get; }

        Guid? MarkId { get; }

        Guid? TypeId { get; }

        Guid? CategoryId { get; }

        Guid? EnergyId { get; }

        string Name { get; }

        int? Power { get; }

        string Reference { get; }

        bool IsInstalledByAccount { get; }

        DecomposedDate InstallationDate { get; }

        string SupportPhone { get; }

        string SupportPhoneCountryCode { get; }

        string Observation { get; }

        bool IsUsed { get; }
    
        ICustomerEquipmentInfo Duplicate(string name);

        string ToJson(bool isCreation);

        CustomerEquipmentInfoRaw ToRaw();
    }
}
