/*
 * Bundles the notification, dialog, vibration and app-badge services into one object, so callers
 * take a single dependency. It only stores the four instances passed to its constructor and adds
 * no behavior.
 */
using Velvivio.Toolkit.UserMessage.ApplicationBadge;
using Velvivio.Toolkit.UserMessage.Notification;
using Velvivio.Toolkit.UserMessage.Vibration;
using Velvivio.Toolkit.UserMessage.Dialog;

namespace Velvivio.Toolkit.UserMessage {
    public class UserMessageManager : IUserMessageManager {
        public UserMessageManager(
            INotificationService notificationService, 
            IDialogService dialogService,
            IVibrationService vibrationService,
            IApplicationBadgeService applicationBadgeService) {

            Notifier = notificationService;
            Dialog = dialogService;
            Vibrator = vibrationService;
            AppBadge = applicationBadgeService;
        }

        public INotificationService Notifier { get; }
        public IDialogService Dialog { get; }
        public IVibrationService Vibrator { get; }
        public IApplicationBadgeService AppBadge { get; }
    }
}
