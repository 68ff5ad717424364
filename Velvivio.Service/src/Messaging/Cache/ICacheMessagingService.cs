/*
 * Publish-subscribe for cache messages. Bind methods register a subscriber's callback, and On
 * methods publish refresh, update and update-request messages, with refresh messages carrying a
 * PlanningViewEnum.
 */
using System;
using Velvivio.Toolkit.Planning;

namespace Velvivio.Service.Messaging.Cache {
  public interface ICacheMessagingService {
    void BindRefreshCache(object subscriber, Action<object, PlanningViewEnum> callback);

    void BindUpdateCache(object subscriber, Action<object> callback);

    void BindUpdateCacheRequest(object subscriber, Action<object> callback);

    void OnRefreshCache(object sender, PlanningViewEnum planningView);

    void OnUpdateCache(object sender);

    void OnUpdateCacheRequest(object sender);

    void UnbindUpdateCache(object subscriber);

    void UnbindUpdateCacheRequest(object subscriber);
  }
}
