/*
 * Links a piece of customer equipment to an intervention through a link id of its own, and
 * flattens that link into a raw row.
 */
using System;
using Velvivio.Model.Customer.Equipment;
using Velvivio.Model.Intervention.Raw;

namespace Velvivio.Model.Intervention.Equipment
{
    public class InterventionEquipmentInfo : IInterventionEquipmentInfo
    {
        public InterventionEquipmentInfo(Guid interventionEquipmetId, ICustomerEquipmentInfo equipment)
        {
            InterventionEquipmentId = interventionEquipmetId;
            Equipment = equipment;
        }

        public Guid InterventionEquipmentId { get; }
        public ICustomerEquipmentInfo Equipment { get; }

        /// <summary>
        /// The intervention id is passed in rather than stored, so the row names whichever
        /// intervention the caller gives; Equipment must be non-null for its Id to be read.
        /// </summary>
        public InterventionEquipmentRaw ToRaw(Guid interventionId)
        {
            return new InterventionEquipmentRaw
            {
                Id = InterventionEquipmentId.ToString(),
                InterventionId = interventionId.ToString(),
                EquipmentId = Equipment.Id.ToString()
            };
        }
    }
}
