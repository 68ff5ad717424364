/*
 * Exposes three commands for a planning screen, each forwarding to the injected navigation
 * manager. The map and request-cache commands bind straight to its async methods, while the
 * changelog command goes through a private method.
 */
using Autofac;
using Velvivio.DataSource;
using Velvivio.Resource;
using Velvivio.Resource;
using Velvivio.Service;
using Velvivio.Toolkit.Command;
using Velvivio.Toolkit.Logging;
using Velvivio.Toolkit.Page;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.ViewModel;
using Velvivio.ViewModel.Navigation;
using Xamarin.Forms;
using Xamarin.Essentials;
using Velvivio.ViewModel.Navigation;
using Velvivio.Model.Version;

namespace Velvivio.ViewModel.Planning {
    public class PlanningViewModel : ViewModelBase, IPlanningViewModel {
        private readonly INavigationManager _navigationManager;

        public PlanningViewModel(INavigationManager navigationManager) {
            this._navigationManager = navigationManager;

            // The method groups are bound once here, so the commands keep calling the manager
            // passed to the constructor.
            this.ShowInterventionsMapCommand = new AsyncCommand(navigationManager.ShowInterventionsMap);
            this.ShowNetworkRequestCacheCommand = new AsyncCommand(navigationManager.ShowNetworkRequestCache);
            this.ShowChangelogCommand = new Command(this.ShowChangelog);
        }

        public IAsyncCommand ShowInterventionsMapCommand { get; }
        public IAsyncCommand ShowNetworkRequestCacheCommand { get; }
        public System.Windows.Input.ICommand ShowChangelogCommand { get; }

        private void ShowChangelog() {
            // The popup is always opened with UpdateTypeEnum.NoUpdate, and no version state is
            // checked before it opens.
            _navigationManager.ShowChangelogPopup(UpdateTypeEnum.NoUpdate);
        }
    }
}
