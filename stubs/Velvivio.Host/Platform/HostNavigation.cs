// Stand-in for Android's Platform as the application's navigation: keeps the modal stack over the main page.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Velvivio.Host.Platform
{
    public sealed class HostNavigation : INavigation
    {
        private readonly Application _application;
        private readonly List<Page> _modals = new List<Page>();

        public HostNavigation(Application application) => _application = application;

        public IReadOnlyList<Page> ModalStack => _modals.AsReadOnly();

        public IReadOnlyList<Page> NavigationStack => Array.Empty<Page>();

        /// <summary>The page the user sees below any popup: the top modal page, else the main page.</summary>
        public Page TopPage => _modals.LastOrDefault() ?? _application.MainPage;

        public Task PushModalAsync(Page page) => PushModalAsync(page, true);

        /// <summary>
        /// The animated flag is ignored in this stub: the page is stacked and shown, with Appearing
        /// sent, before the task returns already complete, unlike Android's platform, which
        /// animates the page in and completes its task afterwards.
        /// </summary>
        public Task PushModalAsync(Page page, bool animated)
        {
            if (page == null)
            {
                throw new ArgumentNullException(nameof(page));
            }
            page.Parent = _application;
            page.NavigationProxy.Inner = _application.NavigationProxy;
            _modals.Add(page);
            HostApplication.UpdateVisible();
            return Task.CompletedTask;
        }

        public Task<Page> PopModalAsync() => PopModalAsync(true);

        public Task<Page> PopModalAsync(bool animated)
        {
            if (_modals.Count == 0)
            {
                throw new InvalidOperationException("There is no modal page to pop.");
            }
            var page = _modals[_modals.Count - 1];
            _modals.RemoveAt(_modals.Count - 1);
            HostApplication.UpdateVisible();
            page.Parent = null;
            return Task.FromResult(page);
        }

        // As on Android, page-to-page navigation needs a NavigationPage; only modal navigation is global.
        public Task PushAsync(Page page) => throw Global(nameof(PushAsync));

        public Task PushAsync(Page page, bool animated) => throw Global(nameof(PushAsync));

        public Task<Page> PopAsync() => throw Global(nameof(PopAsync));

        public Task<Page> PopAsync(bool animated) => throw Global(nameof(PopAsync));

        public Task PopToRootAsync() => throw Global(nameof(PopToRootAsync));

        public Task PopToRootAsync(bool animated) => throw Global(nameof(PopToRootAsync));

        public void InsertPageBefore(Page page, Page before) => throw Global(nameof(InsertPageBefore));

        public void RemovePage(Page page) => throw Global(nameof(RemovePage));

        private static InvalidOperationException Global(string name) =>
            new InvalidOperationException($"{name} is not supported globally on Android, please use a NavigationPage.");
    }
}
