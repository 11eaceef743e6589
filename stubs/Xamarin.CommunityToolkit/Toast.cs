// Stand-in for Xamarin.CommunityToolkit (Extensions): DisplayToastAsync. The host shows the toast.
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Extensions
{
    /// <summary>
    /// Where toasts go: the host (or a test) subscribes and shows the message.
    /// </summary>
    public static class ToastHost
    {
        public static event Action<string> ToastShown;

        internal static void Show(string message) => ToastShown?.Invoke(message);
    }

    public static class VisualElementExtensions
    {
        /// <summary>
        /// Hands the message to <see cref="ToastHost"/> and completes at once, without waiting
        /// out the duration.
        /// </summary>
        public static Task DisplayToastAsync(this VisualElement element, string message, int durationMilliseconds = 3000)
        {
            ToastHost.Show(message);
            return Task.CompletedTask;
        }
    }
}
