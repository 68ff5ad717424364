/*
 * Forwards alert, action-sheet and prompt calls to the injected IPage by casting it to
 * IDialogService. The page must also implement IDialogService, or each call throws
 * InvalidCastException.
 */
using Velvivio.Toolkit.Page;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Velvivio.Toolkit.UserMessage.Dialog {
    #region Interface
    public class DialogService : IDialogService {
        private readonly IPage _page;

        /// <summary>
        /// The page is fixed at construction, so every dialog goes to that same page.
        /// </summary>
        public DialogService(IPage page) {
            _page = page;
        }

        public Task DisplayAlert(string title, string message, string cancel) {
            return ((IDialogService)_page).DisplayAlert(title, message, cancel);
        }

        public Task<bool> DisplayAlert(string title, string message, string accept, string cancel) {
            return ((IDialogService)_page).DisplayAlert(title, message, accept, cancel);
        }

        public Task<string> DisplayActionSheet(string title, string cancel, string destruction, params string[] buttons) {
            return ((IDialogService)_page).DisplayActionSheet(title, cancel, destruction, buttons);
        }

        /// <summary>
        /// The prompt defaults, maxLength -1 and a null keyboard, are passed through unchanged.
        /// </summary>
        public Task<string> DisplayPrompt(string title, string message, string accept, string cancel, string placeholder = null, int maxLength = -1, Xamarin.Forms.Keyboard keyboard = null, string initialValue = "") {
            return ((IDialogService)_page).DisplayPrompt(title, message, accept, cancel, placeholder, maxLength, keyboard, initialValue);
        }
    }
    #endregion
}
