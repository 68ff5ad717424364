/*
 * Publish-subscribe for event changes. Bind methods register callbacks per subscriber and On
 * methods publish; create and update carry the IEvent, while delete carries only its Guid.
 */
using System;
using Velvivio.Model.Event;

namespace Velvivio.Service.Messaging.Event
{
  public interface IEventMessagingService
  {
    void BindCreateEvent(object subscriber, Action<object, IEvent> callback);

    void BindUpdateEvent(object subscriber, Action<object, IEvent> callback);

    void BindDeleteEvent(object subscriber, Action<object, Guid> callback);
    
    void OnCreateEvent(object sender, IEvent @event);

    void OnUpdateEvent(object sender, IEvent @event);

    void OnDeleteEvent(object sender, Guid eventId);
  }
}
