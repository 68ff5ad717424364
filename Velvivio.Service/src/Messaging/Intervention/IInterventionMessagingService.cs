/*
 * Publish-subscribe for intervention creation and update. Subscribers bind callbacks that take the
 * sender and the IIntervention, and On methods publish them.
 */
using System;
using Velvivio.Model.Intervention;

namespace Velvivio.Service.Messaging.Intervention
{
  public interface IInterventionMessagingService
  {
    void BindCreateIntervention(object subscriber, Action<object, IIntervention> callback);

    void BindUpdateIntervention(object subscriber, Action<object, IIntervention> callback);

    void OnCreateIntervention(object sender, IIntervention intervention);

    void OnUpdateIntervention(object sender, IIntervention intervention);
  }
}
