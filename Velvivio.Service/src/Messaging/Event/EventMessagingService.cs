/*
 * Carries event lifecycle messages over a shared messaging service. Creation and update send the
 * IEvent itself, while deletion sends only the event's Guid. Each Bind method drops the
 * subscriber's earlier registration under its key before subscribing, so repeated binding keeps
 * one handler per subscriber and key. The unbind helpers are private and are used only by the Bind
 * methods. Each On method sends its payload under the key its Bind counterpart listens on.
 */
using System;
using Velvivio.Model.Event;
using Velvivio.Toolkit.Messaging;

namespace Velvivio.Service.Messaging.Event
{
    public class EventMessagingService : IEventMessagingService
    {
        private readonly IMessagingService _messagingService;

        public EventMessagingService(IMessagingService messagingService)
        {
            _messagingService = messagingService;
        }

        #region Implementation of IEventMessagingService

        public void BindCreateEvent(object subscriber, Action<object, IEvent> callback)
        {
            // Unsubscribing before subscribing keeps one create handler per subscriber even when
            // BindCreateEvent is called again.
            UnbindEventCreated(subscriber);
            // The wrapper accepts a null callback through ?., in which case arriving messages are
            // ignored.
            _messagingService.Subscribe<object, IEvent>(subscriber, "CREATE_EVENT", (sender, arg) => { callback?.Invoke(sender, arg); });
        }

        public void BindUpdateEvent(object subscriber, Action<object, IEvent> callback)
        {
            UnbindEventUpdated(subscriber);
            _messagingService.Subscribe<object, IEvent>(subscriber, "UPDATE_EVENT", (sender, arg) => { callback?.Invoke(sender, arg); });
        }

        /// <summary>
        /// Subscribers receive only the deleted event's id, so any other data about it must be
        /// looked up elsewhere.
        /// </summary>
        public void BindDeleteEvent(object subscriber, Action<object, Guid> callback)
        {
            UnbindEventDeleted(subscriber);
            _messagingService.Subscribe<object, Guid>(subscriber, "DELETE_EVENT", (sender, arg) => { callback?.Invoke(sender, arg); });
        }

        public void OnCreateEvent(object sender, IEvent @event)
        {
            _messagingService.Send(sender, "CREATE_EVENT", @event);
        }

        public void OnUpdateEvent(object sender, IEvent @event)
        {
            _messagingService.Send(sender, "UPDATE_EVENT", @event);
        }

        public void OnDeleteEvent(object sender, Guid eventId)
        {
            _messagingService.Send(sender, "DELETE_EVENT", eventId);
        }

        private void UnbindEventCreated(object subscriber)
        {
            _messagingService.Unsubscribe<object, IEvent>(subscriber, "CREATE_EVENT");
        }

        private void UnbindEventUpdated(object subscriber)
        {
            _messagingService.Unsubscribe<object, IEvent>(subscriber, "UPDATE_EVENT");
        }

        private void UnbindEventDeleted(object subscriber)
        {
            _messagingService.Unsubscribe<object, Guid>(subscriber, "DELETE_EVENT");
        }

        #endregion
    }
}
