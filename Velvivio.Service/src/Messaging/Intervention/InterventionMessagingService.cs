/*
 * Sends and receives intervention creation and update messages over a shared messaging service,
 * each carrying the IIntervention. Binding first unsubscribes the subscriber from that key, so a
 * repeated bind replaces its handler instead of adding one. The private unbind helpers exist for
 * that step only. OnCreateIntervention and OnUpdateIntervention send under the keys the matching
 * Bind methods listen on, with the same payload type.
 */
using System;
using Velvivio.Model.Intervention;
using Velvivio.Toolkit.Messaging;

namespace Velvivio.Service.Messaging.Intervention
{
    public class InterventionMessagingService : IInterventionMessagingService
    {
        private readonly IMessagingService _messagingService;

        public InterventionMessagingService(IMessagingService messagingService)
        {
            _messagingService = messagingService;
        }

        #region Implementation of IInterventionMessagingService

        public void BindCreateIntervention(object subscriber, Action<object, IIntervention> callback)
        {
            UnbindInterventionCreated(subscriber);
            // A null callback is accepted: the ?. turns each delivered message into a no-op for
            // this subscriber.
            _messagingService.Subscribe<object, IIntervention>(subscriber, "CREATE_INTERVENTION", (sender, arg) => { callback?.Invoke(sender, arg); });
        }

        public void BindUpdateIntervention(object subscriber, Action<object, IIntervention> callback)
        {
            UnbindInterventionUpdated(subscriber);
            _messagingService.Subscribe<object, IIntervention>(subscriber, "UPDATE_INTERVENTION", (sender, arg) => { callback?.Invoke(sender, arg); });
        }

        public void OnCreateIntervention(object sender, IIntervention intervention)
        {
            _messagingService.Send(sender, "CREATE_INTERVENTION", intervention);
        }

        public void OnUpdateIntervention(object sender, IIntervention intervention)
        {
            _messagingService.Send(sender, "UPDATE_INTERVENTION", intervention);
        }

        private void UnbindInterventionCreated(object subscriber)
        {
            // Uses the same key and type arguments as the Subscribe call in
            // BindCreateIntervention.
            _messagingService.Unsubscribe<object, IIntervention>(subscriber, "CREATE_INTERVENTION");
        }

        private void UnbindInterventionUpdated(object subscriber)
        {
            _messagingService.Unsubscribe<object, IIntervention>(subscriber, "UPDATE_INTERVENTION");
        }

        #endregion
    }
}
