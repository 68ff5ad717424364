/*
 * Publishes synchronization state changes and lets subscribers bind a callback that receives the
 * sender and the new state.
 */
using System;
using Velvivio.Model.Synchronization;

namespace Velvivio.Service.Messaging.Synchronization {
  public interface ISynchronizationMessagingService {
    void BindStateChanged(object subscriber, Action<object, ISynchronizationState> callback);

    void OnStateChanged(object sender, ISynchronizationState state);
  }
}
