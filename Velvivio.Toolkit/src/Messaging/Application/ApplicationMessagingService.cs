using System;
using Xamarin.Forms;

namespace Velvivio.Toolkit.Messaging.Application {
    #region UpdateReadonlyModeStatus

    public class ApplicationMessagingService : IApplicationMessagingService {

        private readonly IMessagingService _messagingService;

        public ApplicationMessagingService(IMessagingService messagingService) {
            _messagingService = messagingService;
        }

        #region Interface

        public void BindNotifyNewTodoTasks(object subscriber, Action<object, int> callback) {
            UnbindNewTodoTasksNotified(subscriber);
            // callback may be null; the message is then received and ignored.
            _messagingService.Subscribe<object, int>(subscriber, "NOTIFY_NEW_TODO_TASKS", (sender, arg) => {
                callback?.Invoke(sender, arg);
            });
        }

        public void BindNewTodoTasks(object subscriber, Action<object> callback) {
            UnbindNewTodoTasks(subscriber);
            _messagingService.Subscribe<object>(subscriber, "NEW_TODO_TASKS", (sender) => {
                callback?.Invoke(sender);
            });
        }

        public void BindUpdateReadonlyModeStatus(object subscriber, Action<object> callback) {
            UnbindUpdateReadonlyModeStatus(subscriber);
            _messagingService.Subscribe<object>(subscriber, "UPDATE_READONLY_MODE_STATUS", (sender) => {
                callback?.Invoke(sender);
            });
        }

        /// <summary>
        /// The int is handed unchanged to every NOTIFY_NEW_TODO_TASKS subscriber.
        /// </summary>
        public void OnNotifyNewTodoTasks(object sender, int newTodoTasks) {
            _messagingService.Send(sender, "NOTIFY_NEW_TODO_TASKS", newTodoTasks);
        }

        public void OnNewTodoTasks(object sender) {
            _messagingService.Send(sender, "NEW_TODO_TASKS");
        }

        public void OnUpdateReadonlyModeStatus(object sender) {
            _messagingService.Send(sender, "UPDATE_READONLY_MODE_STATUS");
        }

        #endregion Interface

        #region PrivateMethods

        /// <summary>
        /// The type arguments must match the subscription's &lt;object, int&gt;, or the
        /// subscription is not found and stays.
        /// </summary>
        void UnbindNewTodoTasksNotified(object subscriber) {
            _messagingService.Unsubscribe<object, int>(subscriber, "NOTIFY_NEW_TODO_TASKS");
        }

        void UnbindNewTodoTasks(object subscriber) {
            _messagingService.Unsubscribe<object>(subscriber, "NEW_TODO_TASKS");
        }

        void UnbindUpdateReadonlyModeStatus(object subscriber) {
            _messagingService.Unsubscribe<object>(subscriber, "UPDATE_READONLY_MODE_STATUS");
        }

        #endregion PrivateMethods
    }



    #endregion UpdateReadonlyModeStatus
}
