/*
 * Groups four user-facing services (notifier, dialog, vibration and app badge) behind one object,
 * so callers take a single dependency and pick the service they need.
 */
using Velvivio.Toolkit.UserMessage.ApplicationBadge;
using Velvivio.Toolkit.UserMessage.Dialog;
using Velvivio.Toolkit.UserMessage.Notification;
using Velvivio.Toolkit.UserMessage.Vibration;

namespace Velvivio.Toolkit.UserMessage
{
    public interface IUserMessageManager
    {
        INotificationService Notifier { get; }
        IDialogService Dialog { get; }
        IVibrationService Vibrator { get; }
        IApplicationBadgeService AppBadge { get; }
    }
}
