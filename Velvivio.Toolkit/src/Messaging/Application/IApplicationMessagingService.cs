/*
 * Three Bind methods register a subscriber's callback and three On methods publish from a sender;
 * each Bind matches the On with the same suffix, and the notify pair also carries an int count.
 */
using System;

namespace Velvivio.Toolkit.Messaging.Application
{
    public interface IApplicationMessagingService
    {
        void BindNotifyNewTodoTasks(object subscriber, Action<object, int> callback);
        void BindNewTodoTasks(object subscriber, Action<object> callback);
        void BindUpdateReadonlyModeStatus(object subscriber, Action<object> callback);

        void OnNotifyNewTodoTasks(object sender, int newTodoInterventions);
        void OnNewTodoTasks(object sender);
        void OnUpdateReadonlyModeStatus(object sender);
    }
}
