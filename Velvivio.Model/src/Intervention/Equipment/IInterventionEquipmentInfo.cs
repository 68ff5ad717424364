/*
 * Links an intervention to a customer equipment. No member holds the intervention id, so ToRaw
 * takes it as an argument.
 */
using Velvivio.Model.Customer.Equipment;
using Velvivio.Model.Intervention.Raw;
using System;

namespace Velvivio.Model.Intervention.Equipment
{
    public interface IInterventionEquipmentInfo
    {
        Guid InterventionEquipmentId { get; }

        ICustomerEquipmentInfo Equipment { get; }

        InterventionEquipmentRaw ToRaw(Guid interventionId);
    }
}
