/*
 * Lists the user's catalogs sorted by name, or navigates straight to the only one when exactly one
 * exists, replacing the current view. The loading work sits in the delegate passed to
 * CustomInitialization.CreatePostInit, so nothing loads until that initialization runs.
 * IsActionRunning is raised around the load and around each navigation so the view can show
 * progress. Title starts as the generic heading and becomes the catalog's name in the
 * single-catalog case.
 */
using System.Linq;
using System.Threading.Tasks;
using Velvivio.Model.Catalog;
using Velvivio.Model.View;
using Velvivio.Resource;
using Velvivio.Service.Catalog;
using Velvivio.Toolkit.Controls;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.ViewModel;
using Velvivio.ViewModel.Navigation;

namespace Velvivio.ViewModel.Catalog
{
    public class CatalogsViewModel : ViewModelBase, ICatalogsViewModel
    {
        private readonly INavigationManager _navigationManager;
        private readonly ICatalogService _catalogService;

        private bool _isActionRunning;
        private bool _isListEmpty;
        private string _title;

        public CatalogsViewModel(INavigationManager navigationManager, ICatalogService catalogService)
        {
            _navigationManager = navigationManager;
            _catalogService = catalogService;

            Catalogs = new ExtendedObservableCollection<ICatalog>();
            Title = AppResources.MyCatalogs;
        }

        public CustomInitialization Initialization()
        {
            return CustomInitialization.CreatePostInit(async () =>
            {
                IsActionRunning = true;
                try
                {
                    var catalogs = await _catalogService.GetAll().RunOnThread();

                    // Example: with one catalog named X, Title becomes X and navigation replaces
                    // the view, returning before the list is filled. Catalogs stays empty and
                    // IsListEmpty keeps its default false. Zero, two or more catalogs fall through
                    // to the list.
                    if (catalogs.Count == 1)
                    {
                        var catalog = catalogs.First();
                        Title = catalog.Name;
                        await ShowCatalog(catalog, true);
                        return;
                    }
                    Catalogs.AddRange(catalogs.OrderBy(c => c.Name), true);
                    // Computed after the add, so a service result with zero catalogs shows the
                    // empty state.
                    IsListEmpty = !Catalogs.Any();
                }
                finally
                {
                    IsActionRunning = false;
                }
            });
        }

        public ExtendedObservableCollection<ICatalog> Catalogs { get; set; }

        /// <summary>
        /// These private setters raise a change notification on every assignment, even when the
        /// value is unchanged.
        /// </summary>
        public bool IsListEmpty
        {
            get => _isListEmpty;
            private set
            {
                _isListEmpty = value;
                RaisePropertyChanged();
            }
        }

        public bool IsActionRunning
        {
            get => _isActionRunning;
            private set
            {
                _isActionRunning = value;
                RaisePropertyChanged();
            }
        }

        public string Title
        {
            get => _title;
            private set
            {
                _title = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// The finally clears the flag even if navigation throws. When called from Initialization,
        /// this finally clears it first and the outer finally clears it again.
        /// </summary>
        public async Task ShowCatalog(ICatalog catalog, bool replaceCurrentView = false)
        {
            IsActionRunning = true;
            try
            {
                await _navigationManager.ShowCatalog(catalog, replaceCurrentView);
            }
            finally
            {
                IsActionRunning = false;
            }
        }
    }
}
