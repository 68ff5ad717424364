/*
 * Lets the user pick a part for a document line in two modes that share one screen. Browsing walks
 * a tree: GetChildren builds the level under a catalog or category, OpenCategory and GoBack push
 * and pop _openedItems with one breadcrumb per level, and the tree's load-on-demand fills nested
 * levels. Searching (IsNavigation false) queries every catalog page by page into PartsFound, and
 * _searchVersion discards stale results. Initialize must run first: it loads the catalogs both
 * modes use and reads whether the user may view invoices.
 */
using Velvivio.Model.Catalog;
using Velvivio.Model.Document;
using Velvivio.Model.Part;
using Velvivio.Model.PartCategory;
using Velvivio.Model.User.AuthorizedAction;
using Velvivio.Resource;
using Velvivio.Service.Catalog;
using Velvivio.Service.Part;
using Velvivio.Service.PartCategory;
using Velvivio.Service.User;
using Velvivio.Toolkit;
using Velvivio.Toolkit.Command;
using Velvivio.Toolkit.Controls;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.ViewModel;
using Velvivio.ViewModel.Catalog;
using Velvivio.ViewModel.Messaging.Document;
using Velvivio.ViewModel.Messaging.Part;
using Velvivio.ViewModel.Navigation;
using Velvivio.ViewModel.Part.Factory;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Telerik.XamarinForms.DataControls.TreeView.Commands;
using Xamarin.Forms;

namespace Velvivio.ViewModel.Part.Search
{
    /// <summary>
    /// Picks a part for a document line. It browses every catalog as a tree (catalogs, then their
    /// categories and parts) or searches parts by name and manufacturer across all catalogs, like
    /// the catalog screen. The chosen part is sent as a new line in select mode, otherwise as the
    /// new type of the line being edited.
    /// </summary>
    public class PartSearchViewModel : ViewModelBase, IPartSearchViewModel
    {
        private readonly INavigationManager _navigationManager;
        private readonly ICatalogService _catalogService;
        private readonly IPartCategoryService _partCategoryService;
        private readonly IPartService _partService;
        private readonly IUserService _userService;
        private readonly ICatalogViewModelFactory _catalogViewModelFactory;
        private readonly IPartViewModelFactory _partViewModelFactory;
        private readonly IPartMessagingService _partMessagingService;
        private readonly IDocumentItemMessagingService _documentItemMessagingService;

        /// <summary>
        /// Page size of a search, per catalog, and the cap on parts listed at a catalog's root.
        /// </summary>
        private const int COUNT_PARTS = 100;
        /// <summary>
        /// Item type string written into the document item built for the chosen part.
        /// </summary>
        private const string PART_ITEM_TYPE = "part";

        /// <summary>
        /// The opened levels, from the first catalog opened to the current category.
        /// </summary>
        private readonly Stack<ICatalogItem> _openedItems = new Stack<ICatalogItem>();
        /// <summary>
        /// Filled by Initialize and reused by GetChildren, to tell a catalog from a category, and
        /// by ExecuteSearch, which queries each catalog in turn.
        /// </summary>
        private IList<ICatalog> _catalogs = new List<ICatalog>();
        private IList<ICatalogItem> _children = new List<ICatalogItem>();
        private bool _isSelectMode;
        private string _search;
        private string _manufacturer;
        private bool _isActionRunning;
        private bool _isCatalogEmpty;
        private bool _isShowFilters;
        private bool _isNavigation;
        private bool _isEndOfList;
        /// <summary>
        /// Read once per Initialize and passed to each part view model. It is false when the
        /// connected user cannot be read.
        /// </summary>
        private bool _userHasInvoiceRights;
        /// <summary>
        /// Offset of the next search page within each catalog. ExecuteSearchManually resets it to
        /// 0, and each accepted page advances it by COUNT_PARTS.
        /// </summary>
        private int _startParts;
        private int _partsCount;
        /// <summary>
        /// Incremented at the start of each ExecuteSearch; only the search holding the latest value
        /// may change the results.
        /// </summary>
        private int _searchVersion;

        public PartSearchViewModel(INavigationManager navigationManager,
                                   ICatalogService catalogService,
                                   IPartCategoryService partCategoryService,
                                   IPartService partService,
                                   IUserService userService,
                                   ICatalogViewModelFactory catalogViewModelFactory,
                                   IPartViewModelFactory partViewModelFactory,
                                   IPartMessagingService partMessagingService,
                                   IDocumentItemMessagingService documentItemMessagingService)
        {
            _navigationManager = navigationManager;
            _catalogService = catalogService;
            _partCategoryService = partCategoryService;
            _partService = partService;
            _userService = userService;
            _catalogViewModelFactory = catalogViewModelFactory;
            _partViewModelFactory = partViewModelFactory;
            _partMessagingService = partMessagingService;
            _documentItemMessagingService = documentItemMessagingService;

            _search = string.Empty;
            _manufacturer = string.Empty;
            PartsFound = new ExtendedObservableCollection<IPartViewModel>();
            BreadcrumbList = new ObservableCollection<string>();
            // The screen opens in browsing mode, with an empty search, an empty manufacturer and
            // no results.
            IsNavigation = true;

            SelectPartCommand = new AsyncCommand(SelectPart);
            LoadOnDemandCommand = new AsyncCommand(LoadOnDemandExecute, IsLoadOnDemandEnabled);
            // Paging through search results stops at the end of the list and while a search runs.
            LoadPartsOnDemandCommand = new AsyncCommand(LoadPartsOnDemand, () => !IsEndOfList && !IsActionRunning);
            // When the command parameter is a string, that string is searched; otherwise the
            // current Search text is. The command is disabled while any action runs.
            SearchCommand = new AsyncCommand(p => ExecuteSearchManually(p as string ?? Search), _ => !IsActionRunning);
            // Going back is disabled at the root, where _openedItems is empty.
            GoBackCommand = new AsyncCommand(GoBack, () => !CurrentIsRoot);
        }

        #region Commands

        public ICommand SelectPartCommand { get; }

        public IAsyncCommand LoadPartsOnDemandCommand { get; }

        public ICommand SearchCommand { get; }

        public IAsyncCommand LoadOnDemandCommand { get; }

        public IAsyncCommand GoBackCommand { get; }

        #endregion

        #region Properties

        /// <summary>
        /// Computed from the stack, so every change of _openedItems is followed by raising this
        /// property and refreshing GoBackCommand.
        /// </summary>
        public bool CurrentIsRoot => _openedItems.Count == 0;

        public ObservableCollection<string> BreadcrumbList { get; }

        public ExtendedObservableCollection<IPartViewModel> PartsFound { get; }

        /// <summary>
        /// The items of the level shown: the catalogs at the root, then categories before parts.
        /// </summary>
        public IList<ICatalogItem> Children
        {
            get => _children;
            private set
            {
                _children = value;
                RaisePropertyChanged(nameof(Children));
            }
        }

        public bool IsFiltersOpen => Toolkit.AppSettings.AdvancedSettings.CatalogFiltersEnabled;

        /// <summary>
        /// Zero or one results use the singular resource and more use the plural; both take
        /// PartsCount as their argument.
        /// </summary>
        public string ResultCount => string.Format(PartsCount <= 1 ? AppResources.NumberOfResult : AppResources.NumberOfResults, PartsCount);

        /// <summary>
        /// True while the search text is empty, so browsing never reports no result. Otherwise it
        /// is true only when something was found.
        /// </summary>
        public bool IsResultFound => Search.IsNullOrEmpty() || PartsFound.Any();

        public bool IsActionRunning
        {
            get => _isActionRunning;
            private set
            {
                _isActionRunning = value;
                RaisePropertyChanged(nameof(IsActionRunning));
                // Both commands read this flag in their predicates, so they are re-evaluated on
                // each change.
                SearchCommand?.ChangeCanExecute();
                LoadPartsOnDemandCommand?.ChangeCanExecute();
            }
        }

        public bool IsShowFilters
        {
            get => _isShowFilters;
            private set
            {
                _isShowFilters = value;
                RaisePropertyChanged(nameof(IsShowFilters));
            }
        }

        public bool IsCatalogEmpty
        {
            get => _isCatalogEmpty;
            private set
            {
                _isCatalogEmpty = value;
                RaisePropertyChanged(nameof(IsCatalogEmpty));
            }
        }

        public int PartsCount
        {
            get => _partsCount;
            private set
            {
                _partsCount = value;
                RaisePropertyChanged(nameof(PartsCount));
                // ResultCount is computed from this count, so its change is raised too.
                RaisePropertyChanged(nameof(ResultCount));
            }
        }

        public bool IsNavigation
        {
            get => _isNavigation;
            private set
            {
                _isNavigation = value;
                RaisePropertyChanged(nameof(IsNavigation));
            }
        }

        public bool IsEndOfList
        {
            get => _isEndOfList;
            private set
            {
                _isEndOfList = value;
                RaisePropertyChanged(nameof(IsEndOfList));
                LoadPartsOnDemandCommand?.ChangeCanExecute();
            }
        }

        /// <summary>
        /// Clearing the text goes back to browsing, as on the catalog screen.
        /// </summary>
        public string Search
        {
            get => _search;
            set
            {
                var lastSearch = _search;
                // Null is stored as an empty string, so _search is never null.
                _search = value ?? string.Empty;
                RaisePropertyChanged(nameof(Search));

                // Only a change from text to empty starts a search. Typing text alone starts
                // nothing; that search runs through SearchCommand.
                if (_search.IsNullOrEmpty() && !lastSearch.IsNullOrEmpty())
                {
                    _ = ExecuteSearchManually(_search);
                }
            }
        }

        /// <summary>
        /// Typing a manufacturer opens the manufacturer picker; clearing it searches again.
        /// </summary>
        public string Manufacturer
        {
            get => _manufacturer;
            set
            {
                var lastManufacturer = _manufacturer;
                _manufacturer = value ?? string.Empty;
                RaisePropertyChanged(nameof(Manufacturer));

                // Any non-empty value opens the picker, whether or not it differs from the
                // previous one.
                if (!_manufacturer.IsNullOrEmpty())
                {
                    ShowPartManufacturers(_manufacturer);
                    return;
                }

                // Clearing a manufacturer that was set searches again with the current text. If
                // that text is empty too, the screen returns to browsing.
                if (!lastManufacturer.IsNullOrEmpty())
                {
                    _ = ExecuteSearchManually(Search);
                }
            }
        }

        #endregion

        #region Interface methods

        /// <summary>
        /// Loads the catalogs as the root level. Runs in the background; IsActionRunning shows it.
        /// </summary>
        public async void Initialize(bool isSelectMode)
        {
            _isSelectMode = isSelectMode;
            IsActionRunning = true;
            IsShowFilters = false;

            try
            {
                var userResult = await _userService.GetConnectedUser().RunOnThread();
                // A failed user lookup counts as having no right to view invoices.
                _userHasInvoiceRights = userResult.IsRight && userResult.R.AuthorizedActions.Contains(UserAuthorizedActionEnum.ViewInvoices);

                _catalogs = await _catalogService.GetAll().RunOnThread();
                // The tree restarts at the root: the stack and breadcrumb are emptied, so
                // CurrentIsRoot and GoBackCommand are refreshed.
                _openedItems.Clear();
                BreadcrumbList.Clear();
                RaisePropertyChanged(nameof(CurrentIsRoot));
                GoBackCommand.ChangeCanExecute();

                Children = await GetChildren(null);

                IsCatalogEmpty = !Children.Any();
                // Filters are shown only when at least one catalog exists.
                IsShowFilters = !IsCatalogEmpty;
            }
            finally
            {
                IsActionRunning = false;
            }
        }

        public void ShowPartManufacturers(string manufacturerSearched)
        {
            // The picked manufacturer is stored without reopening the picker, the picker is closed
            // and the search runs again with the new filter.
            _partMessagingService.BindPartManufacturerSelected(async (sender, arg) =>
            {
                UpdateManufacturer(arg);
                await _navigationManager.ShowPrevious();
                await ExecuteSearchManually(Search);
            });

            // With a single typed character, the stored manufacturer is cleared through
            // UpdateManufacturer before the picker opens. Longer text stays stored.
            if (manufacturerSearched.Length == 1)
            {
                UpdateManufacturer(string.Empty);
            }

            _navigationManager.ShowPartManufacturers(manufacturerSearched);
        }

        /// <summary>
        /// Takes a part of the search results (IPart) or of the tree (its item, looked up by id).
        /// </summary>
        public async Task SelectPart(object part)
        {
            IsActionRunning = true;

            try
            {
                var selectedPart = part as IPart;

                // Tree items carry only an id, so the part is read from the part service. A failed
                // read leaves selectedPart null.
                if (selectedPart == null && part is ICatalogItem item)
                {
                    var partResult = await _partService.Get(item.Id).RunOnThread();
                    selectedPart = partResult.IsRight ? partResult.R : null;
                }

                // Nothing is sent when the part cannot be found or the argument is of neither
                // type. The finally block still clears IsActionRunning.
                if (selectedPart == null)
                {
                    return;
                }

                // Parts carry no tax rate, so the line editor picks it from the intervention type.
                var documentItem = new DocumentItem(Guid.Empty, 0, DateTime.Today, PART_ITEM_TYPE, selectedPart.Id,
                    selectedPart.Designation, selectedPart.PublicPrice, 0, false);

                if (_isSelectMode)
                {
                    _documentItemMessagingService.OnSelectItemType(this, documentItem);
                    // Returning here keeps a select-mode choice from also being sent as a type
                    // change.
                    return;
                }

                _documentItemMessagingService.OnChangeItemType(this, documentItem);
            }
            finally
            {
                IsActionRunning = false;
            }
        }

        public async Task OpenCategory(ICatalogItem itemViewModel)
        {
            IsActionRunning = true;

            try
            {
                // Children are loaded before the stack and breadcrumb change, so a failed load
                // leaves the current level as it was.
                Children = await GetChildren(itemViewModel);
                _openedItems.Push(itemViewModel);
                BreadcrumbList.Add(itemViewModel.Name);
                RaisePropertyChanged(nameof(CurrentIsRoot));
                GoBackCommand.ChangeCanExecute();
            }
            finally
            {
                IsActionRunning = false;
            }
        }

        public async Task GoBack()
        {
            if (CurrentIsRoot)
            {
                return;
            }

            IsActionRunning = true;

            try
            {
                // The level is popped first, so Peek gives the parent to show. An empty stack
                // means the root, which is loaded with null.
                _openedItems.Pop();
                // The breadcrumb holds one name per opened level, so its last entry goes with the
                // popped item.
                BreadcrumbList.Remove(BreadcrumbList.Last());
                Children = await GetChildren(_openedItems.Count == 0 ? null : _openedItems.Peek());
                RaisePropertyChanged(nameof(CurrentIsRoot));
                GoBackCommand.ChangeCanExecute();
            }
            finally
            {
                IsActionRunning = false;
            }
        }

        #endregion

        #region Private methods

        private void UpdateManufacturer(string newManufacturer)
        {
            // Writes the field directly, so the Manufacturer setter's picker and search logic does
            // not run; the binding is still notified.
            _manufacturer = newManufacturer;
            RaisePropertyChanged(nameof(Manufacturer));
        }

        private static bool IsLoadOnDemandEnabled(object e)
        {
            // Gates LoadOnDemandCommand. It is true only for a tree load-on-demand context whose
            // item is a catalog parent item with unrealized children.
            return e is TreeViewLoadOnDemandCommandContext context
                   && context.Item is CatalogParentItemViewModel parentItemViewModel
                   && parentItemViewModel.HasUnrealizedChildren;
        }

        private async Task LoadOnDemandExecute(object e)
        {
            if (e is TreeViewLoadOnDemandCommandContext context && context.Item is CatalogParentItemViewModel parentItemViewModel)
            {
                // Nested levels load into the parent item itself, not into Children.
                // context.Finish is posted to the main thread once they are set.
                parentItemViewModel.Children = await GetChildren(parentItemViewModel);
                Device.BeginInvokeOnMainThread(context.Finish);
            }
        }

        /// <summary>
        /// No parent gives the catalogs. A catalog gives its categories without parent and its
        /// first parts without category; a category gives its sub-categories and its parts.
        /// Categories come before parts, each sorted by name.
        /// </summary>
        private async Task<IList<ICatalogItem>> GetChildren(ICatalogItem parent)
        {
            var children = new List<ICatalogItem>();

            if (parent == null)
            {
                // Catalogs are created one at a time in name order, each with no parent id.
                foreach (var catalog in _catalogs.OrderBy(c => c.Name))
                {
                    children.Add(await _catalogViewModelFactory.CreatCatalogParentItemViewModel(catalog.Id, null, catalog.Name));
                }

                return children;
            }

            IList<IPartCategory> categories;
            IList<IPart> parts;
            // Category and part parent ids are compared as strings, so the parent's id is
            // converted once.
            var parentId = parent.Id.ToString();

            // A parent whose id matches a loaded catalog is a catalog; any other parent is treated
            // as a category.
            if (_catalogs.Any(c => c.Id == parent.Id))
            {
                // At a catalog's root, categories with a null or empty parent id belong directly
                // to it. Parts with a null or empty category id are listed, ordered by
                // designation, up to COUNT_PARTS from offset 0.
                categories = await _partCategoryService.GetBy(pc => pc.CatalogId == parentId && (pc.ParentCategoryId == null || pc.ParentCategoryId == string.Empty)).RunOnThread();
                parts = await _partService.GetBy(p => p.CatalogId == parentId && (p.CategoryId == null || p.CategoryId == string.Empty), p => p.Designation, 0, COUNT_PARTS).RunOnThread();
            }
            else
            {
                categories = await _partCategoryService.GetBy(pc => pc.ParentCategoryId == parentId).RunOnThread();
                // Inside a category, all sub-categories and all its parts are read, with no cap.
                parts = await _partService.GetBy(p => p.CategoryId == parentId).RunOnThread();
            }

            // The creations run concurrently. Task.WhenAll returns them in input order, and the
            // sort below then orders each group by name.
            var categoryChildren = await Task.WhenAll(categories.Select(c => _catalogViewModelFactory.CreatCatalogParentItemViewModel(c.Id, c.ParentCategoryId, c.Label)));
            var partChildren = await Task.WhenAll(parts.Select(p => _catalogViewModelFactory.CreateCatalogItemViewModel(p.Id, p.CategoryId, p.Designation)));

            children.AddRange(categoryChildren.OrderBy(c => c.Name));
            children.AddRange(partChildren.OrderBy(c => c.Name));

            return children;
        }

        private async Task ExecuteSearchManually(string search)
        {
            // A new search restarts at offset 0 with a zero count, even when it ends in browsing
            // mode.
            _startParts = 0;
            PartsCount = 0;

            // With neither a name nor a manufacturer, the screen goes back to browsing.
            if (search.IsNullOrEmpty() && Manufacturer.IsNullOrEmpty())
            {
                PartsFound.Clear();
                IsNavigation = true;
                IsEndOfList = true;
                RaisePropertyChanged(nameof(IsResultFound));
                return;
            }

            IsNavigation = false;
            // reset is true here, so the first page replaces earlier results; LoadPartsOnDemand
            // passes false to append.
            await ExecuteSearch(search, true);
        }

        private Task LoadPartsOnDemand()
        {
            // Next pages reuse the current Search text and the offset left by the previous page.
            return ExecuteSearch(Search, false);
        }

        /// <summary>
        /// Asks every catalog for one page from the current offset and merges the results. Only
        /// the latest search may fill the list, so a slower earlier one is dropped.
        /// </summary>
        private async Task ExecuteSearch(string search, bool reset)
        {
            // Example: search A takes version 1, and while it waits on the catalogs, search B
            // takes version 2. When A ends, 1 differs from 2, so A adds nothing and leaves
            // IsActionRunning for B to clear.
            var version = Interlocked.Increment(ref _searchVersion);
            IsActionRunning = true;

            try
            {
                var totalParts = 0;
                var parts = new List<IPart>();

                // Catalogs are queried one after another, each for up to COUNT_PARTS parts from
                // the same offset, so one page can hold up to COUNT_PARTS per catalog. Item2 adds
                // to the total count and Item3 supplies the parts.
                foreach (var catalog in _catalogs)
                {
                    var result = await _partService.Search(catalog.Id, search, Manufacturer, _startParts, COUNT_PARTS, new CancellationTokenSource()).RunOnThread();
                    totalParts += result.Item2;
                    parts.AddRange(result.Item3);
                }

                if (version != _searchVersion)
                {
                    return;
                }

                // The offset advances only for an accepted page, so a dropped search does not move
                // it.
                _startParts += COUNT_PARTS;

                PartsFound.AddRange(parts.Select(p => _partViewModelFactory.Create(p, _userHasInvoiceRights)).ToList(), reset);
                PartsCount = totalParts;
                // Example: catalogs with 150 and 30 matches give 130 parts of 180 on the first
                // page, so paging stays on. The second page, from offset 100, adds 50 and 0,
                // reaching 180 and ending the list.
                IsEndOfList = PartsFound.Count >= totalParts;
                RaisePropertyChanged(nameof(IsResultFound));
            }
            finally
            {
                // Only the latest search clears the busy flag, so a dropped one cannot re-enable
                // the commands while a newer one runs.
                if (version == _searchVersion)
                {
                    IsActionRunning = false;
                }
            }
        }

        #endregion
    }
}
