// Stand-in for 001's UserNotificationDroid (AndHUD toasts and spinner): toasts are printed, the spinner is printed and shown on the host's screen.
using System;
using Velvivio.Host.Platform;
using Velvivio.Toolkit.UserMessage.Notification;

namespace Velvivio.Host.Services
{
    public class UserNotificationHost : IUserNotification
    {
        public void ShowToast(string message, TimeSpan duration) => Console.WriteLine($"[toast] {message}");

        /// <summary>Stays on screen until Dismiss, as AndHUD's spinner with no timeout does.</summary>
        public void ShowSpinner(string message)
        {
            HostStatus.Spinner = message ?? string.Empty;
            Console.WriteLine($"[spinner] {message}");
        }

        public void Dismiss()
        {
            if (HostStatus.Spinner != null)
            {
                HostStatus.Spinner = null;
                Console.WriteLine("[spinner] dismissed");
            }
        }
    }
}
