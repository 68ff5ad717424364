// Stand-in for Rg.Plugins.Popup PopupNavigation: keeps the popup stack and sends each popup its appearing and disappearing.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Services
{
    public static class PopupNavigation
    {
        private static readonly Lazy<IPopupNavigation> _instance = new Lazy<IPopupNavigation>(() => new PopupNavigationStack());

        public static IPopupNavigation Instance => _instance.Value;

        private class PopupNavigationStack : IPopupNavigation
        {
            private readonly List<PopupPage> _stack = new List<PopupPage>();

            public IReadOnlyList<PopupPage> PopupStack => _stack.AsReadOnly();

            /// <summary>
            /// Each call here completes at once and ignores animate, while Rg.Plugins.Popup's
            /// PopupNavigation plays the popup's show and hide animations when animate is true.
            /// </summary>
            public Task PushAsync(PopupPage page, bool animate = true)
            {
                if (_stack.Contains(page))
                    throw new InvalidOperationException("The popup has already been pushed.");

                if (page.Parent == null && Application.Current != null)
                    page.Parent = Application.Current;

                _stack.Add(page);
                page.SendAppearing();
                return Task.CompletedTask;
            }

            public Task PopAsync(bool animate = true)
            {
                if (_stack.Count == 0)
                    throw new InvalidOperationException("There is no popup to pop.");

                return RemovePageAsync(_stack[_stack.Count - 1], animate);
            }

            public async Task PopAllAsync(bool animate = true)
            {
                while (_stack.Count > 0)
                    await PopAsync(animate);
            }

            public Task RemovePageAsync(PopupPage page, bool animate = true)
            {
                if (!_stack.Remove(page))
                    throw new InvalidOperationException("The popup is not on the popup stack.");

                page.SendDisappearing();
                if (page.Parent == Application.Current)
                    page.Parent = null;
                return Task.CompletedTask;
            }
        }
    }
}
