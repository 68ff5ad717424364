/*
 * Publishes synchronization state changes over a shared messaging service under one key, with an
 * ISynchronizationState payload. BindStateChanged unsubscribes the subscriber before subscribing,
 * so a second bind replaces the earlier handler. A null callback makes delivery a no-op.
 */
using System;
using Velvivio.Model.Synchronization;
using Velvivio.Toolkit.Messaging;

namespace Velvivio.Service.Messaging.Synchronization
{
    public class SynchronizationMessagingService : ISynchronizationMessagingService
    {
        private readonly IMessagingService _messagingService;

        public SynchronizationMessagingService(IMessagingService messagingService)
        {
            _messagingService = messagingService;
        }

        #region Implementation of ISynchronizationMessagingService

        public void BindStateChanged(object subscriber, Action<object, ISynchronizationState> callback)
        {
            UnbindStateChanged(subscriber);
            _messagingService.Subscribe<object, ISynchronizationState>(subscriber, "SYNCHRONIZATION_STATE_CHANGED", (sender, arg) => { callback?.Invoke(sender, arg); });
        }

        public void OnStateChanged(object sender, ISynchronizationState state)
        {
            _messagingService.Send(sender, "SYNCHRONIZATION_STATE_CHANGED", state);
        }

        /// <summary>
        /// Uses the same key and type arguments as BindStateChanged, which is the registration it
        /// clears.
        /// </summary>
        private void UnbindStateChanged(object subscriber)
        {
            _messagingService.Unsubscribe<object, ISynchronizationState>(subscriber, "SYNCHRONIZATION_STATE_CHANGED");
        }

        #endregion
    }
}
