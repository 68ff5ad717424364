/*
 * Asynchronous dialog abstraction built on Xamarin.Forms types: a one-button alert, an
 * accept/cancel alert returning bool, an action sheet returning text, and a text prompt.
 */
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Velvivio.Toolkit.UserMessage.Dialog
{
    public interface IDialogService
    {
        Task DisplayAlert(string title, string message, string cancel);

        Task<bool> DisplayAlert(string title, string message, string accept, string cancel);

        Task<string> DisplayActionSheet(string title, string cancel, string destruction, params string[] buttons);

        /// <summary>
        /// Keyboard is fully qualified because inside Velvivio.Toolkit the bare name resolves first
        /// to the Velvivio.Toolkit.Keyboard namespace.
        /// </summary>
        Task<string> DisplayPrompt(string title, string message, string accept, string cancel, string placeholder = null, int maxLength = -1, Xamarin.Forms.Keyboard keyboard = null, string initialValue = "");
    }
}
