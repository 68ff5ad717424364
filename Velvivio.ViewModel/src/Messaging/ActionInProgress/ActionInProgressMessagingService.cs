/*
 * Broadcasts a busy flag under one message key. OnAction sends it, and BindAction registers a
 * callback per subscriber object, first unsubscribing that subscriber from the key. The callback
 * receives the sender and the flag.
 */
using System;
using Velvivio.Toolkit.Messaging;

namespace Velvivio.ViewModel.Messaging.ActionInProgress
{
    /// <summary>
    /// Each subscriber keeps its own handler, replaced when it binds again.
    /// </summary>
    public class ActionInProgressMessagingService : IActionInProgressMessagingService
    {
        private readonly IMessagingService _messagingService;

        public ActionInProgressMessagingService(IMessagingService messagingService) =>
            _messagingService = messagingService;

        public void BindAction(object subscriber, Action<object, bool> callback)
        {
            _messagingService.Unsubscribe<object, bool>(subscriber, "ACTION_IN_PROGRESS");
            _messagingService.Subscribe<object, bool>(subscriber, "ACTION_IN_PROGRESS", (sender, arg) =>
            {
                callback?.Invoke(sender, arg);
            });
        }

        /// <summary>
        /// Calling without a flag sends false. The comment line editor, for one, copies the flag
        /// into its busy state and disables validation while it is true.
        /// </summary>
        public void OnAction(object sender, bool flag = false) =>
            _messagingService.Send(sender, "ACTION_IN_PROGRESS", flag);
    }
}
