// Stand-in for Xamarin.CommunityToolkit's snackbar extension: hands the message to the host (SnackBarShown), or prints it when no host listens.
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Extensions
{
    public class SnackBarEventArgs : EventArgs
    {
        public SnackBarEventArgs(VisualElement element, string message)
        {
            Element = element;
            Message = message;
        }

        public VisualElement Element { get; }

        public string Message { get; }
    }

    public static class VisualElementExtensions
    {
        /// <summary>Host hook: raised for each snackbar shown.</summary>
        public static event EventHandler<SnackBarEventArgs> SnackBarShown;

        public static Task DisplaySnackBarAsync(this VisualElement visualElement, string message)
        {
            var handler = SnackBarShown;
            if (handler != null)
            {
                handler(null, new SnackBarEventArgs(visualElement, message));
            }
            else
            {
                Console.WriteLine($"[snackbar] {message}");
            }
            return Task.CompletedTask;
        }
    }
}
