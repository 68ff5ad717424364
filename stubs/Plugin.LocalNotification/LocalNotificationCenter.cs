// Stand-in for Plugin.LocalNotification: keeps the shown notifications in memory and prints them; the host can tap one.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.LocalNotification.EventArgs;

namespace Plugin.LocalNotification
{
    public class NotificationRequest
    {
        public int NotificationId { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }
    }

    public delegate void NotificationActionTappedEventHandler(NotificationActionEventArgs e);

    public interface INotificationService
    {
        event NotificationActionTappedEventHandler NotificationActionTapped;

        Task<bool> Show(NotificationRequest request);

        bool Cancel(params int[] notificationIdList);
    }

    public static class LocalNotificationCenter
    {
        public static INotificationService Current { get; } = new HostNotificationService();
    }

    /// <summary>Notifications shown on the host: one per id, the last shown replacing an earlier one.</summary>
    public class HostNotificationService : INotificationService
    {
        readonly object _gate = new object();
        readonly Dictionary<int, NotificationRequest> _delivered = new Dictionary<int, NotificationRequest>();

        public event NotificationActionTappedEventHandler NotificationActionTapped;

        /// <summary>Host hook: the notifications currently shown, by id.</summary>
        public IReadOnlyList<NotificationRequest> Delivered
        {
            get
            {
                lock (_gate)
                {
                    return _delivered.Values.OrderBy(request => request.NotificationId).ToList();
                }
            }
        }

        public Task<bool> Show(NotificationRequest request)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }
            lock (_gate)
            {
                _delivered[request.NotificationId] = request;
            }
            // This stub only records the request and writes it to the console, and the returned
            // result is always true; the real plugin hands the notification to the platform's
            // notification service so that it appears on the device.
            Console.WriteLine($"[notification {request.NotificationId}] {request.Title}: {request.Description}");
            return Task.FromResult(true);
        }

        public bool Cancel(params int[] notificationIdList)
        {
            lock (_gate)
            {
                foreach (var id in notificationIdList)
                {
                    _delivered.Remove(id);
                }
            }
            return true;
        }

        /// <summary>Host hook: the user taps a shown notification; false when no such notification is shown.</summary>
        public bool Tap(int notificationId)
        {
            NotificationRequest request;
            lock (_gate)
            {
                if (!_delivered.TryGetValue(notificationId, out request))
                {
                    return false;
                }
            }
            NotificationActionTapped?.Invoke(new NotificationActionEventArgs(request));
            return true;
        }
    }
}
