// Stand-in for Xamarin.CommunityToolkit toasts (no screen here): the message is written to the
// Console and kept in ToastExtensions.LastToast; the task completes at once.
using System;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.UI.Views.Options;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.UI.Views.Options
{
    public class MessageOptions
    {
        public string Message { get; set; }
        public Color Foreground { get; set; }
    }

    public class ToastOptions
    {
        public MessageOptions MessageOptions { get; set; }
        public Color BackgroundColor { get; set; }
        public TimeSpan Duration { get; set; }
    }
}

namespace Xamarin.CommunityToolkit.Extensions
{
    public static class ToastExtensions
    {
        public static string LastToast { get; private set; }

        /// <summary>
        /// The duration is ignored here, while the toolkit keeps the toast on screen that long.
        /// </summary>
        public static Task DisplayToastAsync(this VisualElement element, string message, int durationMilliseconds = 3000)
            => Show(message);

        public static Task DisplayToastAsync(this VisualElement element, ToastOptions options)
            => Show(options?.MessageOptions?.Message);

        static Task Show(string message)
        {
            LastToast = message;
            Console.WriteLine("[Toast] " + message);
            return Task.CompletedTask;
        }
    }
}
