/*
 * Shows toasts and a spinner and dismisses them through AndHUD, each call targeting the activity
 * that is current at that moment.
 */
using Velvivio.Toolkit.UserMessage.Notification;
using System;
using Xamarin.Essentials;
using AndroidHUD;

namespace Velvivio.Droid.Services
{
    /// <summary>
    /// Represents the implementation of <see cref="IUserNotification"/> for the Android platform
    /// </summary>
    public class UserNotificationDroid : IUserNotification
    {
        /// <inheritdoc />
        public void ShowToast(string message, TimeSpan duration)
        {
            AndHUD.Shared.ShowToast(Platform.CurrentActivity, message, MaskType.None, duration);
        }

        public void ShowSpinner(string message)
        {
            // Unlike the unmasked toast, the spinner uses a black mask.
            AndHUD.Shared.Show(Platform.CurrentActivity, message, -1, MaskType.Black, TimeSpan.Zero);
        }

        public void Dismiss()
        {
            // Hides the HUD shown on the current activity, whether spinner or toast.
            AndHUD.Shared.Dismiss(Platform.CurrentActivity);
        }
    }
}
