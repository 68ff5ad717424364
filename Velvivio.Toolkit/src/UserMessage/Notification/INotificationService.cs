/*
 * Notification abstraction: toast, spinner and snackbar messages, plus system notifications that
 * are shown and dismissed by NotificationTypeEnum; Dismiss takes no type.
 */
using System.Threading.Tasks;

namespace Velvivio.Toolkit.UserMessage.Notification
{
    public interface INotificationService
    {
        void ShowToast(string message);
        void ShowSpinner(string message);
        void ShowSnackbar(string message);
        Task ShowSystem(string title, string message, NotificationTypeEnum notificationType);
        void DismissSystem(NotificationTypeEnum notificationType);
        void Dismiss();
    }
}
