// Stand-in for Plugin.LocalNotification (not served by NuGet here): notifications shown are kept
// in a list and written to the console; there is no notification tray.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Plugin.LocalNotification
{
    public enum NotificationCategoryType { None, Alarm }

    public class NotificationRequest
    {
        public int NotificationId { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public bool Silent { get; set; }
        public NotificationCategoryType CategoryType { get; set; }
        public string ReturningData { get; set; }
    }

    public interface INotificationService
    {
        Task<bool> Show(NotificationRequest request);
        bool CancelAll();
        bool ClearAll();
    }

    public static class LocalNotificationCenter
    {
        public static INotificationService Current { get; set; } = new ConsoleNotificationService();
    }

    public class ConsoleNotificationService : INotificationService
    {
        readonly List<NotificationRequest> _shown = new List<NotificationRequest>();

        // The notifications on show, oldest first.
        public IReadOnlyList<NotificationRequest> Shown { get { lock (_shown) return _shown.ToArray(); } }

        public Task<bool> Show(NotificationRequest request)
        {
            lock (_shown)
            {
                // A new request with the same id replaces the one shown, as on a device.
                _shown.RemoveAll(n => n.NotificationId == request.NotificationId);
                _shown.Add(request);
            }
            Console.WriteLine("[notification " + request.NotificationId + "] " + request.Title + ": " + request.Description);
            return Task.FromResult(true);
        }

        public bool CancelAll()
        {
            lock (_shown) _shown.Clear();
            return true;
        }

        public bool ClearAll() => CancelAll();
    }
}
