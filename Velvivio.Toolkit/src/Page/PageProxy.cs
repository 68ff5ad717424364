/*
 * Forwards alert, action sheet and prompt requests to whichever page the supplied function
 * returns, running each request on the main thread. Each method calls the resolver inside its
 * main-thread delegate and awaits that page's own dialog task, so the returned task finishes only
 * once the user closes the dialog.
 */
using System.Threading.Tasks;
using Velvivio.Toolkit.UserMessage.Dialog;
using Xamarin.Forms;

namespace Velvivio.Toolkit.Page {

    /// <summary>
    /// Resolves the page on every call and on the main thread, so the page current at that moment
    /// is used. The resolver must return a non-null page.
    /// </summary>
    public class PageProxy : IPage, IDialogService {
        /// <summary>
        /// Invoked inside each main-thread delegate and never cached, so a page change between
        /// calls is picked up.
        /// </summary>
        readonly System.Func<Xamarin.Forms.Page> _pageResolver;

        public PageProxy(System.Func<Xamarin.Forms.Page> pageResolver) {
            _pageResolver = pageResolver;
        }

        public async Task DisplayAlert(string title, string message, string cancel) {
            await Xamarin.Forms.Device.InvokeOnMainThreadAsync(()
                => _pageResolver().DisplayAlert(title, message, cancel));
        }

        /// <summary>
        /// Yields true when the accept button is chosen and false for cancel.
        /// </summary>
        public async Task<bool> DisplayAlert(string title, string message, string accept, string cancel) {
            return await Xamarin.Forms.Device.InvokeOnMainThreadAsync(()
                => _pageResolver().DisplayAlert(title, message, accept, cancel));
        }

        public async Task<string> DisplayActionSheet(string title, string cancel, string destruction, params string[] buttons) {
            return await Xamarin.Forms.Device.InvokeOnMainThreadAsync(()
                => _pageResolver().DisplayActionSheet(title, cancel, destruction, buttons));
        }

        /// <summary>
        /// Optional arguments, including maxLength -1, are passed unchanged to DisplayPromptAsync.
        /// </summary>
        public async Task<string> DisplayPrompt(string title, string message, string accept, string cancel, string placeholder = null, int maxLength = -1, Xamarin.Forms.Keyboard keyboard = null, string initialValue = "") {
            return await Xamarin.Forms.Device.InvokeOnMainThreadAsync(()
                => _pageResolver().DisplayPromptAsync(title, message, accept, cancel, placeholder, maxLength, keyboard, initialValue));
        }
    }
}
