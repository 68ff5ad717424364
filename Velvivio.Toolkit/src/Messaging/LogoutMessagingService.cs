/*
 * Static logout broadcast over Xamarin.Forms MessagingCenter, with the LOGOUT string as message
 * and object as sender type.
 */
using System;
using Xamarin.Forms;

namespace Velvivio.Toolkit.Messaging {
    public static class LogoutMessagingService {
        public const string LOGOUT = nameof(LOGOUT);

        public static void BindNotifyLogout(object subscriber, Action<object> callback) {
            // Unsubscribing first makes a repeated bind replace the handler rather than stack a
            // second one.
            MessagingCenter.Unsubscribe<object>(subscriber, LOGOUT);
            MessagingCenter.Subscribe<object>(subscriber, LOGOUT, (sender) => {
                callback?.Invoke(sender);
            });
        }


        public static void OnNotifyLogout(object sender) {
            MessagingCenter.Send(sender, LOGOUT);
        }


    }
}
