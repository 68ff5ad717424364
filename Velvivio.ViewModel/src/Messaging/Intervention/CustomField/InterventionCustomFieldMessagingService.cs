using System;
using Velvivio.Model.Intervention.CustomField;
using Velvivio.Toolkit.Messaging;
using Velvivio.ViewModel.Intervention.Detail;

namespace Velvivio.ViewModel.Messaging.Intervention.CustomField
{
    /// <summary>
    /// Defines the messaging service for the intervention project.
    /// </summary>
    public class InterventionCustomFieldMessagingService : IInterventionCustomFieldMessagingService
    {
        /// <summary>
        /// Defines the <see cref="IMessagingService"/> used by the sending / receiving messaging methods.
        /// </summary>
        private readonly IMessagingService _messagingService;


        /// <summary>
        /// Instantiates a new instance of the <see cref="InterventionCustomFieldMessagingService"/> class with its required dependencies.
        /// </summary>
        /// <param name="messagingService">Defines the <see cref="IMessagingService"/> used by the sending / receiving messaging methods.</param>
        public InterventionCustomFieldMessagingService(IMessagingService messagingService)
        {
            // No static subscriber here; each caller supplies its own, so several screens can
            // listen at once.
            _messagingService = messagingService;
        }


        /// <summary>
        /// Publishes a "custom field updated" event.
        /// </summary>
        /// <param name="sender">Defines the instance that initiated the publication.</param>
        /// <param name="customField">Defines the updated custom field.</param>
        public void OnCustomFieldUpdated(IInterventionCustomFieldViewModel sender, IInterventionCustomField customField)
        {
            // Every caller currently bound on this key receives the message.
            _messagingService.Send(sender, "UPDATE_INTERVENTION_CUSTOM_FIELD", customField);
        }
        

        /// <summary>
        /// Binds the given delegate to the "custom field updated" event.
        /// </summary>
        /// <param name="subscriber">Defines the unique subscriber to bind.</param>
        /// <param name="callback">Defines the callback to invoke when the event is triggered.</param>
        public void BindCustomFieldUpdated(
            object subscriber,
            Action<IInterventionCustomFieldViewModel, IInterventionCustomField> callback)
        {
            // Unbinds only this subscriber's earlier binding, so other subscribers keep theirs.
            UnbindCustomFieldUpdated(subscriber);
            // Persistent binding tied to the given subscriber object; it receives every update,
            // not just the first.
            _messagingService.Subscribe<IInterventionCustomFieldViewModel, IInterventionCustomField>(
                subscriber,
                "UPDATE_INTERVENTION_CUSTOM_FIELD",
                (sender, arg) => { callback?.Invoke(sender, arg); });
        }


        /// <summary>
        /// Unbinds the delegate bound to the "custom field updated" channel.
        /// </summary>
        /// <param name="subscriber">Defines the unique subscriber to unbind.</param>
        private void UnbindCustomFieldUpdated(object subscriber)
        {
            // The same subscriber object given at bind time must be passed to remove that binding.
            _messagingService.Unsubscribe<IInterventionCustomFieldViewModel, IInterventionCustomField>(
                subscriber,
                "UPDATE_INTERVENTION_CUSTOM_FIELD");
        }
    }
}
