/*
 * Routes cache notifications through a shared messaging service under three fixed keys. A refresh
 * carries a PlanningViewEnum, while an update and an update request carry only the sender. Each
 * Bind method first removes the subscriber's earlier registration for that key, then subscribes a
 * wrapper around the callback, so binding again replaces a handler rather than adding one. The On
 * methods send on the same keys, and the key text and type arguments must agree on both sides for
 * a message to reach a handler.
 */
using System;
using Velvivio.Toolkit.Messaging;
using Velvivio.Toolkit.Planning;

namespace Velvivio.Service.Messaging.Cache
{
    public class CacheMessagingService : ICacheMessagingService
    {
        private readonly IMessagingService _messagingService;

        public CacheMessagingService(IMessagingService messagingService)
        {
            _messagingService = messagingService;
        }

        #region Implementation of ICacheMessagingService

        public void BindRefreshCache(object subscriber, Action<object, PlanningViewEnum> callback)
        {
            // Removing first means that a second BindRefreshCache call from the same subscriber
            // leaves one handler, not two.
            UnbindRefreshCache(subscriber);
            // The ?. lets a null callback be bound without throwing; the message then does nothing
            // for this subscriber.
            _messagingService.Subscribe<object, PlanningViewEnum>(subscriber, "REFRESH_CACHE", (sender, arg) => { callback?.Invoke(sender, arg); });
        }

        public void BindUpdateCache(object subscriber, Action<object> callback)
        {
            UnbindUpdateCache(subscriber);
            _messagingService.Subscribe<object>(subscriber, "UPDATE_CACHE", sender => { callback?.Invoke(sender); });
        }

        public void BindUpdateCacheRequest(object subscriber, Action<object> callback)
        {
            UnbindUpdateCacheRequest(subscriber);
            _messagingService.Subscribe<object>(subscriber, "UPDATE_CACHE_REQUEST", sender => { callback?.Invoke(sender); });
        }

        public void OnRefreshCache(object sender, PlanningViewEnum planningView)
        {
            _messagingService.Send(sender, "REFRESH_CACHE", planningView);
        }

        public void OnUpdateCache(object sender)
        {
            _messagingService.Send(sender, "UPDATE_CACHE");
        }

        public void OnUpdateCacheRequest(object sender)
        {
            _messagingService.Send(sender, "UPDATE_CACHE_REQUEST");
        }

        private void UnbindRefreshCache(object subscriber)
        {
            // Uses the same key and type arguments as BindRefreshCache, which is the registration
            // it clears before rebinding.
            _messagingService.Unsubscribe<object, PlanningViewEnum>(subscriber, "REFRESH_CACHE");
        }

        public void UnbindUpdateCache(object subscriber)
        {
            _messagingService.Unsubscribe<object>(subscriber, "UPDATE_CACHE");
        }

        public void UnbindUpdateCacheRequest(object subscriber)
        {
            _messagingService.Unsubscribe<object>(subscriber, "UPDATE_CACHE_REQUEST");
        }

        #endregion
    }
}
