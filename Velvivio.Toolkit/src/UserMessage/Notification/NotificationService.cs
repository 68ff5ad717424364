/*
 * Routes user notices to four channels. Snackbars go to the page the resolver returns, toasts and
 * spinners go through IUserNotification, and system notifications go through
 * LocalNotificationCenter. Toast, spinner and dismiss calls are queued to the main thread and
 * return at once. The snackbar task is discarded, so its failures are not observed by the caller.
 */
using System;
using System.Threading.Tasks;
using Plugin.LocalNotification;
using Plugin.LocalNotification.EventArgs;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;

namespace Velvivio.Toolkit.UserMessage.Notification {
    #region Class

    public class NotificationService : INotificationService {
        private readonly Func<Xamarin.Forms.Page> _pageResolver;
        private readonly IUserNotification _userNotification;

        public NotificationService(Func<Xamarin.Forms.Page> pageResolver, IUserNotification userNotification) {
            _pageResolver = pageResolver;
            _userNotification = userNotification;

            // Attaches a handler to the shared notification center; each constructed instance adds
            // one more.
            LocalNotificationCenter.Current.NotificationActionTapped += NotificationActionTapped;
        }

        #region Public methods

        public void ShowSnackbar(string message) {
            var page = _pageResolver();
            
            // When the resolver returns null, no snackbar is shown and nothing reports it.
            if (page != null) {
                _ = Xamarin.Forms.Device.InvokeOnMainThreadAsync(
                    () => page.DisplaySnackBarAsync(
                        message
                    )
                );
            }
        }

        public async Task ShowSystem(string title, string message, NotificationTypeEnum notificationType) {
            // The enum value is the notification ID, giving one ID per NotificationTypeEnum value
            // that DismissSystem reuses to cancel.
            var request = new NotificationRequest {
                NotificationId = (int)notificationType,
                Title = title,
                Description = message
            };

            await LocalNotificationCenter.Current.Show(request);
        }

        public void ShowToast(string message) {
            // Toasts stay for a fixed two seconds.
            Xamarin.Forms.Device.BeginInvokeOnMainThread(
                () => _userNotification.ShowToast(message, TimeSpan.FromSeconds(2))
            );
        }

        public void ShowSpinner(string message) {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(
                () => _userNotification.ShowSpinner(message)
            );
        }

        public void Dismiss() {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(
                () => _userNotification.Dismiss()
            );
        }

        public void DismissSystem(NotificationTypeEnum notificationType) {
            LocalNotificationCenter.Current.Cancel((int)notificationType);
        }

        /// <summary>
        /// Tapping an action cancels the notification that raised it, using the request's own ID.
        /// </summary>
        private void NotificationActionTapped(NotificationActionEventArgs e) {
            LocalNotificationCenter.Current.Cancel(e.Request.NotificationId);
        }

        #endregion
    }
    #endregion
}
