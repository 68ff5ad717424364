/*
 * Smaller notification contract: a timed toast, a spinner, and a parameterless Dismiss.
 */
using System;

namespace Velvivio.Toolkit.UserMessage.Notification
{
    public interface IUserNotification
    {
        void ShowToast(string message, TimeSpan duration);
        void ShowSpinner(string message);
        void Dismiss();
    }
}
