/*
 * Declares linked and unlinked notifications for equipment on an intervention, each with a Bind
 * method taking an Action of the same sender and payload types.
 */
using Velvivio.Model.Intervention.Equipment;
using Velvivio.ViewModel.Intervention.Detail;
using System;

namespace Velvivio.ViewModel.Messaging.Intervention.Equipment
{
    public interface IInterventionEquipmentMessagingService
    {
        void OnEquipmentLinked(IInterventionEquipmentViewModel sender, IInterventionEquipmentInfo interventionEquipment);
        /// <summary>
        /// Both events have identical signatures, so a single handler method can be passed to both
        /// Bind methods.
        /// </summary>
        void OnEquipmentUnlinked(IInterventionEquipmentViewModel sender, IInterventionEquipmentInfo interventionEquipment);

        void BindEquipmentLinked(Action<IInterventionEquipmentViewModel, IInterventionEquipmentInfo> callback);
        void BindEquipmentUnlinked(Action<IInterventionEquipmentViewModel, IInterventionEquipmentInfo> callback);
    }
}
