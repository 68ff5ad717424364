// Stand-in for Plugin.LocalNotification's NotificationActionEventArgs: the request of the notification that was tapped.
namespace Plugin.LocalNotification.EventArgs
{
    public class NotificationActionEventArgs : System.EventArgs
    {
        public NotificationActionEventArgs(NotificationRequest request) => Request = request;

        public NotificationRequest Request { get; }
    }
}
