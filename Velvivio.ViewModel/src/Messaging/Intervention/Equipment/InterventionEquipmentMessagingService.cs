using System;
using Velvivio.Model.Intervention.Equipment;
using Velvivio.Toolkit.Messaging;
using Velvivio.ViewModel.Intervention.Detail;

namespace Velvivio.ViewModel.Messaging.Intervention.Equipment
{
    /// <summary>
    /// Defines the messaging service for the intervention project.
    /// </summary>
    public class InterventionEquipmentMessagingService : IInterventionEquipmentMessagingService
    {
        /// <summary>
        /// Defines the unique subscriber used to bind and unbind the messages.
        /// </summary>
        private static readonly object UniqueSubscriber = new object();


        /// <summary>
        /// Defines the <see cref="IMessagingService"/> used by the sending / receiving messaging methods.
        /// </summary>
        private readonly IMessagingService _messagingService;


        /// <summary>
        /// Instantiates a new instance of the <see cref="InterventionEquipmentMessagingService"/> class with its required dependencies.
        /// </summary>
        /// <param name="messagingService">Defines the <see cref="IMessagingService"/> used by the sending / receiving messaging methods.</param>
        public InterventionEquipmentMessagingService(IMessagingService messagingService)
        {
            _messagingService = messagingService;
        }


        /// <summary>
        /// Publishes an "equipment linked" event.
        /// </summary>
        /// <param name="sender">Defines the instance that initiated the publication.</param>
        /// <param name="interventionEquipment">Defines the new linked intervention equipment.</param>
        public void OnEquipmentLinked(IInterventionEquipmentViewModel sender, IInterventionEquipmentInfo interventionEquipment)
        {
            _messagingService.Send(sender, "LINK_INTERVENTION_EQUIPMENT", interventionEquipment);
        }


        /// <summary>
        /// Publishes an "equipment unlinked" event.
        /// </summary>
        /// <param name="sender">Defines the instance that initiated the publication.</param>
        /// <param name="interventionEquipment">Defines the unlinked intervention equipment.</param>
        public void OnEquipmentUnlinked(IInterventionEquipmentViewModel sender, IInterventionEquipmentInfo interventionEquipment)
        {
            _messagingService.Send(sender, "UNLINK_INTERVENTION_EQUIPMENT", interventionEquipment);
        }


        /// <summary>
        /// Binds the given delegate to the "equipment linked" event.
        /// </summary>
        /// <param name="callback">Defines the callback to invoke when the event is triggered.</param>
        public void BindEquipmentLinked(Action<IInterventionEquipmentViewModel, IInterventionEquipmentInfo> callback)
        {
            // Replaces any earlier callback on the shared static subscriber rather than adding a
            // second one.
            UnbindEquipmentLinked();
            // Persistent binding: it is not removed on delivery and stays until the next bind
            // replaces it.
            _messagingService.Subscribe<IInterventionEquipmentViewModel, IInterventionEquipmentInfo>(
                UniqueSubscriber,
                "LINK_INTERVENTION_EQUIPMENT",
                (sender, arg) => { callback?.Invoke(sender, arg); });
        }
        
        
        /// <summary>
        /// Binds the given delegate to the "equipment unlinked" event.
        /// </summary>
        /// <param name="callback">Defines the callback to invoke when the event is triggered.</param>
        public void BindEquipmentUnlinked(Action<IInterventionEquipmentViewModel, IInterventionEquipmentInfo> callback)
        {
            // Same replace-then-subscribe step as for linking, keyed on its own channel.
            UnbindEquipmentUnlinked();
            _messagingService.Subscribe<IInterventionEquipmentViewModel, IInterventionEquipmentInfo>(
                UniqueSubscriber,
                "UNLINK_INTERVENTION_EQUIPMENT",
                (sender, arg) => { callback?.Invoke(sender, arg); });
        }


        /// <summary>
        /// Unbinds the delegate bound to the "equipment linked" channel.
        /// </summary>
        private void UnbindEquipmentLinked()
        {
            // Both channels share the static subscriber and differ only by key.
            _messagingService.Unsubscribe<IInterventionEquipmentViewModel, IInterventionEquipmentInfo>(
                UniqueSubscriber,
                "LINK_INTERVENTION_EQUIPMENT");
        }


        /// <summary>
        /// Unbinds the delegate bound to the "equipment unlinked" channel.
        /// </summary>
        private void UnbindEquipmentUnlinked()
        {
            _messagingService.Unsubscribe<IInterventionEquipmentViewModel, IInterventionEquipmentInfo>(
                UniqueSubscriber,
                "UNLINK_INTERVENTION_EQUIPMENT");
        }
    }
}
