/*
 * Drives a catalog page in two modes: browsing a category tree and a paged part search. Browsing
 * loads a level through GetChildren, which queries the category and part services by catalog id
 * and parent id, and OpenCategory and GoBack move between levels while keeping a breadcrumb list
 * and the parent id to return to. Searching runs ExecuteSearchManually, then ExecuteSearch, then
 * BuildPartGroups: each search cancels the previous CancellationTokenSource, calls the service,
 * builds part view models in the background and adds them on the main thread, advancing
 * _startParts page by page. IsActionRunning is the shared busy flag that gates the search and
 * load-more commands, and the Search and Manufacturer setters start searches when they are
 * cleared. Initialization must run first, since GetChildren and every search read Catalog.Id.
 */
using Velvivio.Model.Catalog;
using Velvivio.Model.PartCategory;
using Velvivio.Model.PartCategory.Raw;
using Velvivio.Model.Part;
using Velvivio.Model.Part.Raw;
using Velvivio.Model.View;
using Velvivio.Resource;
using Velvivio.Service.PartCategory;
using Velvivio.Service.Part;
using Velvivio.Service.User;
using Velvivio.Toolkit;
using Velvivio.Toolkit.Command;
using Velvivio.Toolkit.Controls;
using Velvivio.Toolkit.Extensions;
using Velvivio.ViewModel.Messaging.Part;
using Velvivio.ViewModel.Navigation;
using Velvivio.ViewModel.Part;
using Velvivio.ViewModel.Part.Factory;
using Velvivio.ViewModel.Part.Search;
using Velvivio.Toolkit.ViewModel;
using MoreLinq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Telerik.XamarinForms.DataControls.TreeView.Commands;
using Xamarin.Forms;
using Velvivio.Model.User.AuthorizedAction;

namespace Velvivio.ViewModel.Catalog
{
    /// <summary>
    /// Holds browsing and search state in one instance; IsNavigation tells the view which of the
    /// two to show.
    /// </summary>
    public class CatalogViewModel : ViewModelBase, ICatalogViewModel
    {
        /// <summary>
        /// Collaborators given by the constructor; none is checked for null, so each must be
        /// supplied.
        /// </summary>
        private readonly INavigationManager _navigationManager;
        private readonly IPartCategoryService _partCategoryService;
        private readonly IPartService _partService;
        private readonly IUserService _userService;
        private readonly ICatalogViewModelFactory _catalogViewModelFactory;
        private readonly IPartViewModelFactory _partViewModelFactory;
        private readonly IPartMessagingService _partMessagingService;

        /// <summary>
        /// Page size for search requests and the step by which _startParts advances after each
        /// page. It also caps root-level parts in GetChildren, while nested levels are not capped.
        /// Example: after two pages _startParts is 200, so the next request starts at part 200.
        /// </summary>
        private const int COUNT_PARTS = 100;
        /// <summary>
        /// Assigned in InternalInit; GetChildren and ExecuteSearch dereference it, so tree or
        /// search calls before initialization fail.
        /// </summary>
        private ICatalog _catalog;
        /// <summary>
        /// BuildPartGroups compares this backing field with the term a result was requested for, so
        /// results for an older term are dropped.
        /// </summary>
        private string _search;
        private string _manufacturer;
        private bool _isActionRunning;
        private bool _isCatalogEmpty;
        private bool _isShowFilters;
        private bool _currentIsRoot;
        /// <summary>
        /// Offset passed to the service search; ExecuteSearchManually resets it to 0, and
        /// BuildPartGroups advances it only when the result still matches the current search.
        /// </summary>
        private int _startParts;
        private int _partsCount;
        private bool _isNavigation;
        /// <summary>
        /// True once the loaded count equals the total; it disables LoadPartsOnDemandCommand.
        /// </summary>
        private bool _isEndOfList;
        /// <summary>
        /// Read once in InternalInit and passed to every part view model built from search results.
        /// </summary>
        private bool _userHasInvoiceRights;
        private ObservableCollection<string> _breadcrumbList;
        private ExtendedObservableCollection<IPartViewModel> _parts;
        /// <summary>
        /// One source per running search. Null means no search is in flight, which
        /// LoadPartsOnDemand takes as its signal to fetch the next page. It is replaced and cleared
        /// under _lockCancellation.
        /// </summary>
        private CancellationTokenSource _searchCancellationToken;
        /// <summary>
        /// Guards the replacement and clearing of _searchCancellationToken across the continuation
        /// threads.
        /// </summary>
        private readonly object _lockCancellation = new object();


        public CatalogViewModel(INavigationManager navigationManager,
                                IPartCategoryService partCategoryService,
                                IPartService partService,
                                IUserService userService,
                                ICatalogViewModelFactory catalogViewModelFactory,
                                IPartViewModelFactory partViewModelFactory,
                                IPartMessagingService partMessagingService)
        {
            _navigationManager = navigationManager;
            _partCategoryService = partCategoryService;
            _partService = partService;
            _userService = userService;
            _catalogViewModelFactory = catalogViewModelFactory;
            _partViewModelFactory = partViewModelFactory;
            _partMessagingService = partMessagingService;

            _search = string.Empty;
            _manufacturer = string.Empty;
            _parts = new ExtendedObservableCollection<IPartViewModel>();
            // Starts non-null, so the first ExecuteSearch cancels and disposes this unused source
            // before creating its own, and LoadPartsOnDemand does nothing until a search has
            // finished and cleared it.
            _searchCancellationToken = new CancellationTokenSource();
            CurrentCategoryParentId = null;
            // Set through the property before the commands exist; the setter's null-conditional
            // call skips the CanExecute refresh here, and GoBackCommand's predicate reads the
            // value later.
            CurrentIsRoot = true;
            BreadcrumbList = new ObservableCollection<string>();
            IsNavigation = true;

            SelectPartCommand = new AsyncCommand(SelectPart);
            // Both delegates cast their parameter to the Telerik load-on-demand context; the
            // command is enabled only for parent items that still have unrealized children.
            LoadOnDemandCommand = new AsyncCommand(LoadOnDemandExecute, IsLoadOnDemandEnabled);
            // Disabled once every result is shown or while any action runs; the IsEndOfList and
            // IsActionRunning setters refresh it.
            LoadPartsOnDemandCommand = new Command(
                LoadPartsOnDemand,
                () => !IsEndOfList && !IsActionRunning);
            SearchCommand = new Command<string>(
                ExecuteSearchManually,
                _ => !IsActionRunning);
            // Going back is only possible below the root level.
            GoBackCommand = new AsyncCommand(GoBack, () => !CurrentIsRoot);
        }

        /// <summary> Initialization of the View Model </summary>
        /// <param name="catalog">Catalog to display</param>
        /// <param name="mustBePreInit">Whether the initialization must run before the page is shown</param>
        /// <returns>the initialization to run</returns>
        public CustomInitialization Initialization(ICatalog catalog, bool mustBePreInit)
        {
            // Post-init runs the same work after the page is shown; pre-init awaits it and then
            // returns true.
            if (!mustBePreInit)
            {
                return CustomInitialization.CreatePostInit(
                    async () => await InternalInit(catalog));
            }

            return CustomInitialization.CreatePreInit(
                async () =>
                {
                    await InternalInit(catalog);
                    return true;
                });
        }

        /// <summary> Command of Part selection request> </summary>
        public ICommand SelectPartCommand { get; }

        /// <summary> Command of part list continuation request> </summary>
        public ICommand LoadPartsOnDemandCommand { get; }

        /// <summary> Command of part search request> </summary>
        public ICommand SearchCommand { get; }

        /// <summary> Command request to navigate into product selection </summary>
        public IAsyncCommand LoadOnDemandCommand { get; }

        /// <summary> Command request to navigate to the parent category </summary>
        public IAsyncCommand GoBackCommand { get; }

        /// <summary> The Id of a current Category </summary>
        public Guid? CurrentCategoryParentId { get; private set; }

        /// <summary> Boolean representant whether or not a Current Category is root </summary>
        public bool CurrentIsRoot
        {
            get
            {
                return _currentIsRoot;
            }
            private set
            {
                _currentIsRoot = value;

                RaisePropertyChanged(nameof(CurrentIsRoot));
                // Refreshes GoBackCommand so it turns off at root and on below it.
                GoBackCommand?.ChangeCanExecute();
            }
        }

        /// <summary> List of partCategories selected by the user</summary>
        public ObservableCollection<string> BreadcrumbList
        {
            get
            {
                return _breadcrumbList;
            }
            private set
            {
                _breadcrumbList = value;
                RaisePropertyChanged(nameof(BreadcrumbList));
            }
        }

        /// <summary>  List of partViewModels given by a request> </summary>
        public ExtendedObservableCollection<IPartViewModel> PartsFound
        {
            get
            {
                return _parts;
            }
            private set
            {
                _parts = value;
                RaisePropertyChanged(nameof(PartsFound));
            }
        }

        public bool IsFiltersOpen
        {
            get
            {
                // Read from the advanced app settings on each get; this class never raises a
                // change notification for it.
                return Toolkit.AppSettings.AdvancedSettings.CatalogFiltersEnabled;
            }
        }

        public string ResultCount
        {
            get
            {
                // Zero and one use the singular resource, larger counts the plural: 0 formats
                // NumberOfResult with 0, while 42 formats NumberOfResults with 42.
                if (PartsCount <= 1)
                {
                    return string.Format(AppResources.NumberOfResult, PartsCount);
                }

                return string.Format(AppResources.NumberOfResults, PartsCount);
            }
        }

        public bool IsResultFound
        {
            get
            {
                // True while no search text is entered, so the no-result state only shows for a
                // non-empty search with an empty list; for example Search "abc" with no parts
                // gives false. The search code raises it by hand because it depends on two
                // properties.
                return Search.IsNullOrEmpty() || PartsFound.Any();
            }
        }

        public ICatalog Catalog
        {
            get
            {
                return _catalog;
            }
            private set
            {
                _catalog = value;
                RaisePropertyChanged(nameof(Catalog));
            }
        }

        public bool IsActionRunning
        {
            get
            {
                return _isActionRunning;
            }
            private set
            {
                _isActionRunning = value;
                RaisePropertyChanged(nameof(IsActionRunning));

                // Both commands check IsActionRunning, so they are refreshed on every change.
                SearchCommand?.ChangeCanExecute();
                LoadPartsOnDemandCommand?.ChangeCanExecute();
            }
        }

        public bool IsShowFilters
        {
            get
            {
                return _isShowFilters;
            }
            private set
            {
                _isShowFilters = value;
                RaisePropertyChanged(nameof(IsShowFilters));
            }
        }

        public bool IsCatalogEmpty
        {
            get
            {
                return _isCatalogEmpty;
            }
            private set
            {
                _isCatalogEmpty = value;
                RaisePropertyChanged(nameof(IsCatalogEmpty));
            }
        }

        /// <summary> Number of parts found by the search </summary>
        public int PartsCount
        {
            get
            {
                return _partsCount;
            }
            private set
            {
                _partsCount = value;
                RaisePropertyChanged(nameof(PartsCount));
                // ResultCount is derived from PartsCount, so both are raised together.
                RaisePropertyChanged(nameof(ResultCount));
            }
        }

        /// <summary> Abstraction of The content of the view :
        /// TRUE : navigation between partCategories. FALSE : Searching a specific part </summary>
        public bool IsNavigation
        {
            get
            {
                return _isNavigation;
            }
            private set
            {
                _isNavigation = value;
                RaisePropertyChanged(nameof(IsNavigation));
            }
        }

        public bool IsEndOfList
        {
            get
            {
                return _isEndOfList;
            }
            private set
            {
                _isEndOfList = value;
                RaisePropertyChanged(nameof(IsEndOfList));
                LoadPartsOnDemandCommand?.ChangeCanExecute();
            }
        }

        /// <summary> The partName typed by the user in the Searchbar to get </summary>
        public string Search
        {
            get
            {
                return _search;
            }
            set
            {
                // Only a change from text to empty starts a search by itself; typing text only
                // stores it and waits for SearchCommand. Example: "bolt" to "" runs
                // ExecuteSearchManually(""), which returns to browsing when Manufacturer is also
                // empty, while "" to "bolt" runs nothing.
                var lastSearch = _search;
                _search = value;
                RaisePropertyChanged(nameof(Search));

                if (value.IsNullOrEmpty() && !lastSearch.IsNullOrEmpty())
                {
                    ExecuteSearchManually(value);
                }
            }
        }

        /// <summary> The manufacturer typed by the user in the Searchbar to get and search for </summary>
        public string Manufacturer
        {
            get
            {
                return _manufacturer;
            }
            set
            {
                var lastManufacturer = _manufacturer;
                _manufacturer = value;
                RaisePropertyChanged(nameof(Manufacturer));

                // Any non-empty text opens the manufacturer picker instead of searching; clearing
                // a value that was set reruns the current Search without the manufacturer filter.
                if (!value.IsNullOrEmpty())
                {
                    ShowPartManufacturers(value);
                    return;
                }

                if (value.IsNullOrEmpty() && !lastManufacturer.IsNullOrEmpty())
                {
                    ExecuteSearchManually(Search);
                }
            }
        }

        /// <summary> Navigation command to show the partCard of the part given </summary>
        /// <param name="itemViewModel"> A part (where its name is in the catalog)</param>
        public async Task ShowPart(ICatalogItem itemViewModel)
        {
            // The busy flag is raised during the fetch; a lookup that is not IsRight returns
            // without navigating, and finally clears the flag either way.
            IsActionRunning = true;

            try
            {
                var partResult = await _partService.Get(itemViewModel.Id).RunOnThread();

                if (!partResult.IsRight)
                    return;

                await _navigationManager.ShowPartCard(partResult.R);
            }
            finally
            {
                IsActionRunning = false;
            }
        }

        public void ShowPartManufacturers(string manufacturerSearched)
        {
            // The selection callback stores the chosen manufacturer through UpdateManufacturer
            // rather than the setter, so the picker is not opened again. It then returns to the
            // previous page and reruns the current Search.
            _partMessagingService.BindPartManufacturerSelected(async (sender, arg) =>
            {
                this.UpdateManufacturer(arg);
                await this._navigationManager.ShowPrevious();
                this.ExecuteSearchManually(this.Search);
            });

            // For a single typed character the stored manufacturer is cleared without starting a
            // search, and that character is still passed to the picker.
            if (manufacturerSearched.Length == 1)
            {
                this.UpdateManufacturer(string.Empty);
            }

            _navigationManager.ShowPartManufacturers(manufacturerSearched);
        }

        /// <summary> Navigation command to show the list of partCategory in the selected category </summary>
        /// <param name="itemViewModel"> A partCategory (where its name is in the catalog)</param>
        public async Task OpenCategory(ICatalogItem itemViewModel)
        {
            // The item's Id is passed both as parent and as category id, so GetChildren lists its
            // subcategories and its parts.
            IsActionRunning = true;

            try
            {
                Catalog.Children = await GetChildren(itemViewModel.Id, itemViewModel.Id);
                // The item's own parent is kept so GoBack knows which level to reload next.
                CurrentCategoryParentId = itemViewModel.ParentId;
                CurrentIsRoot = false;

                BreadcrumbList.Add(itemViewModel.Name);
            }
            finally
            {
                IsActionRunning = false;
            }
        }

        public async Task GoBack()
        {
            IsActionRunning = true;

            // A null parent id means the level being returned to is the root. Example: open A at
            // root (parent null), then B under A; GoBack reloads A's children, looks up A, whose
            // parent is null, and leaves breadcrumbs [A]. The next GoBack takes this branch,
            // reloads the root and empties the breadcrumbs.
            if (CurrentCategoryParentId == null)
            {
                CurrentIsRoot = true;
            }

            try
            {
                // Nullable.ToString gives an empty string when there is no value, so at root the
                // lookup below finds no category.
                string sCurrentCategoryParentId = CurrentCategoryParentId.ToString();

                // A null id becomes Guid.Empty, which GetChildren treats as a root query.
                Catalog.Children = await GetChildren(CurrentCategoryParentId.GetValueOrDefault(), CurrentCategoryParentId.GetValueOrDefault());

                // Finds the category just reloaded to learn its own parent, which becomes the
                // target of the next GoBack; if none is found the parent becomes null.
                var parentCategory = (await (_partCategoryService.GetBy(c => c.Id == sCurrentCategoryParentId)
                    .RunOnThread())).FirstOrDefault();

                CurrentCategoryParentId = parentCategory?.ParentCategoryId;
                // Last throws on an empty sequence, so the list must hold an entry here;
                // GoBackCommand is disabled at root.
                BreadcrumbList.Remove(BreadcrumbList.Last());
            }
            finally
            {
                IsActionRunning = false;
            }
        }

        private async Task InternalInit(ICatalog catalog)
        {
            IsActionRunning = true;
            IsShowFilters = false;

            try
            {
                // A failed user lookup counts as having no invoice rights.
                var userResult = await _userService.GetConnectedUser().RunOnThread();

                if (userResult.IsRight)
                {
                    _userHasInvoiceRights = userResult.R.AuthorizedActions.Contains(UserAuthorizedActionEnum.ViewInvoices);
                }
                else
                {
                    _userHasInvoiceRights = false;
                }

                // Must be assigned before GetChildren, which reads Catalog.Id; Guid.Empty then
                // requests the root level.
                Catalog = catalog;
                Catalog.Children = await GetChildren(Guid.Empty, Guid.Empty);

                // An empty root marks the catalog empty and hides the filters.
                if (Catalog.Children.Any())
                {
                    IsCatalogEmpty = false;
                    IsShowFilters = true;
                }
                else
                {
                    IsCatalogEmpty = true;
                    IsShowFilters = false;
                }
            }
            finally
            {
                IsActionRunning = false;
            }
        }

        private async Task SelectPart(object item)
        {
            // Anything that is not an IPart is ignored.
            if (!(item is IPart part))
            {
                return;
            }

            await _navigationManager.ShowPartCard(part);
        }

        /// <summary>
        /// Updates and notifies without the Manufacturer setter's side effects, which would reopen
        /// the picker or start a search.
        /// </summary>
        private void UpdateManufacturer(string newManufacturer)
        {
            _manufacturer = newManufacturer;
            RaisePropertyChanged(nameof(Manufacturer));
        }

        private static bool IsLoadOnDemandEnabled(object e)
        {
            // A direct cast, so a parameter of any other type throws InvalidCastException.
            var context = (TreeViewLoadOnDemandCommandContext)e;

            return context.Item is CatalogParentItemViewModel parentItemViewModel
                   && parentItemViewModel.HasUnrealizedChildren;
        }

        private async Task LoadOnDemandExecute(object e)
        {
            var context = (TreeViewLoadOnDemandCommandContext)e;

            if (context.Item is CatalogParentItemViewModel parentItemViewModel)
            {
                parentItemViewModel.Children = await GetChildren(
                    parentItemViewModel.Id,
                    parentItemViewModel.Id);

                // After the children are assigned, Finish is marshalled to the main thread to end
                // the tree's loading state for this item.
                Device.BeginInvokeOnMainThread(context.Finish);
            }
        }

        /// <summary>
        /// Guid.Empty selects the root, where categories and parts have a null or empty parent;
        /// root parts are ordered by Designation and capped at COUNT_PARTS. Nested levels match
        /// categories on parentCategoryId and parts on currentCategoryId, and every caller passes
        /// the same value for both. The predicates compare ids as strings.
        /// </summary>
        private async Task<IList<ICatalogItem>> GetChildren(
            Guid parentCategoryId,
            Guid currentCategoryId)
        {
            string sCatalogId = Catalog.Id.ToString();

            IList<IPartCategory> categories = new List<IPartCategory>();
            IList<IPart> parts = new List<IPart>();
            if (parentCategoryId.Equals(Guid.Empty))
            {
                Expression<Func<PartCategoryRaw, bool>> partCategoryPredicateExpr = pc => pc.CatalogId == sCatalogId && (pc.ParentCategoryId == null || pc.ParentCategoryId == string.Empty);
                Expression<Func<PartRaw, bool>> partPredicateExpr = p => p.CatalogId == sCatalogId && (p.CategoryId == null || p.CategoryId == string.Empty);
                Expression<Func<PartRaw, string>> partOrderExpr = p => p.Designation;

                categories = await (_partCategoryService.GetBy(partCategoryPredicateExpr).RunOnThread());
                parts = await (_partService.GetBy(partPredicateExpr, partOrderExpr, 0, COUNT_PARTS).RunOnThread());
            }
            else
            {
                string sParentCategoryId = parentCategoryId.ToString();
                string sCurrentCategoryId = currentCategoryId.ToString();

                categories = await (
                    _partCategoryService.GetBy(
                        pc => pc.CatalogId == sCatalogId && pc.ParentCategoryId == sParentCategoryId)
                        .RunOnThread());

                parts = await (
                    _partService.GetBy(
                        p => p.CatalogId == sCatalogId && p.CategoryId == sCurrentCategoryId)
                        .RunOnThread());
            }

            // View models are created concurrently; categories sorted by Name come first, then
            // parts sorted by Name. Example: categories Pumps and Belts with parts Valve and Axle
            // give Belts, Pumps, Axle, Valve.
            var categoryChildren = await Task.WhenAll(categories
                .Select(c => _catalogViewModelFactory.CreatCatalogParentItemViewModel(c.Id, c.ParentCategoryId, c.Label)));

            var partChildren = await Task.WhenAll(parts
                .Select(p => _catalogViewModelFactory.CreateCatalogItemViewModel(p.Id, p.CategoryId, p.Designation)));

            var children = new List<ICatalogItem>();

            categoryChildren
                .OrderBy(c => c.Name)
                .ForEach(c => children.Add(c));

            partChildren
                .OrderBy(c => c.Name)
                .ForEach(c => children.Add(c));

            return children;
        }

        private void ExecuteSearchManually(string search)
        {
            // Every manual search starts again from the first page with a count of 0.
            _startParts = 0;
            PartsCount = 0;

            // With both search text and manufacturer empty, the view returns to browsing: results
            // are cleared, the busy flag is released and IsResultFound is refreshed.
            if (search.IsNullOrEmpty() && this.Manufacturer.IsNullOrEmpty())
            {
                PartsFound.Clear();
                IsNavigation = true;
                IsActionRunning = false;
                RaisePropertyChanged(nameof(IsResultFound));
                return;
            }

            IsNavigation = false;
            // reset true makes the first page replace the current list rather than extend it.
            ExecuteSearch(search, true);
        }

        private void ExecuteSearch(string search, bool reset)
        {
            IsActionRunning = true;

            // Cancels and disposes any previous source under the lock, so only the latest search
            // keeps a live token.
            lock (_lockCancellation)
            {
                if (_searchCancellationToken != null)
                {
                    try
                    {
                        _searchCancellationToken.Cancel();
                    }
                    finally
                    {
                        _searchCancellationToken.Dispose();
                        _searchCancellationToken = null;
                    }
                }

                _searchCancellationToken = new CancellationTokenSource();
            }

            try
            {
                lock (_searchCancellationToken)
                {
                    // Requests COUNT_PARTS parts from offset _startParts, filtered by text and
                    // Manufacturer. The first item of the result tuple is the term BuildPartGroups
                    // compares with Search, the second the total count and the third the page.
                    var searchTask = _partService.Search(Catalog.Id, search, this.Manufacturer, _startParts, COUNT_PARTS, _searchCancellationToken)
                        .WithCancellation(_searchCancellationToken);
                    searchTask.ContinueWith(task => BuildPartGroups(task.Result.Item1, task.Result.Item2, task.Result.Item3, reset),
                            TaskContinuationOptions.OnlyOnRanToCompletion);
                    // A faulted search only releases the busy flag and clears the source; a
                    // cancelled one runs neither continuation.
                    searchTask.ContinueWith(_ =>
                        {
                            Device.BeginInvokeOnMainThread(() => IsActionRunning = false);
                            ResetSearchCancellationToken();
                        },
                            TaskContinuationOptions.OnlyOnFaulted);
                }
            }
            catch (ObjectDisposedException)
            { }
            catch (OperationCanceledException)
            { }
            catch (Exception)
            {
                Device.BeginInvokeOnMainThread(() => IsActionRunning = false);
                ResetSearchCancellationToken();
            }
        }

        /// <summary>
        /// Builds the part view models on the thread pool, then either drops the page when its term
        /// is outdated or adds it on the main thread. Example: a total of 250 loaded in pages of
        /// 100, 100 and 50 gives PartsFound counts of 100, 200 and 250.
        /// </summary>
        [SuppressMessage("Major Security Vulnerability", "S3396: Code contracts should always be obeyed")]
        private void BuildPartGroups(string search, int totalParts, IEnumerable<IPart> parts, bool reset)
        {
            // Captured so the outdated-result check can tell whether a newer search has replaced
            // the source.
            var searchToken = _searchCancellationToken;

            try
            {
                Task.Run(() => parts.Select(p => _partViewModelFactory.Create(p, _userHasInvoiceRights)).ToList())
                    .WithCancellation(_searchCancellationToken)
                    .ContinueWith(t =>
                    {
                        if (_search != search)
                        {
                            // The busy state is still released when no newer search has started.
                            lock (_lockCancellation)
                            {
                                if (_searchCancellationToken != searchToken)
                                    return;
                            }

                            Device.BeginInvokeOnMainThread(() => IsActionRunning = false);
                            ResetSearchCancellationToken();
                            return;
                        }

                        // Advances the offset for the next LoadPartsOnDemand; this happens off the
                        // main thread, before the page is added.
                        _startParts = _startParts += COUNT_PARTS;

                        Device.BeginInvokeOnMainThread(() =>
                        {
                            // reset true replaces the list with this page, false appends it.
                            PartsFound.AddRange(t.Result, reset);
                            PartsCount = totalParts;
                            // Example: with a total of 250, 200 loaded parts leave it false, and
                            // 250 set it true and disable load-more.
                            IsEndOfList = PartsFound.Count == totalParts;
                            RaisePropertyChanged(nameof(IsResultFound));
                            IsActionRunning = false;
                        });

                        // Clearing the source marks the search finished, which lets
                        // LoadPartsOnDemand fetch the next page.
                        ResetSearchCancellationToken();
                    },
                        TaskContinuationOptions.OnlyOnRanToCompletion)
                    .ContinueWith(_ =>
                    {
                        // Reached when the step above was skipped because building the view models
                        // did not complete; an outdated term is ignored, otherwise the busy flag
                        // is released and the source cleared.
                        if (_search != search)
                        {
                            return;
                        }

                        Device.BeginInvokeOnMainThread(() => IsActionRunning = false);
                        ResetSearchCancellationToken();
                    },
                        TaskContinuationOptions.OnlyOnCanceled)
                    .ContinueWith(_ =>
                    {
                        // Reached only when the step above throws.
                        Device.BeginInvokeOnMainThread(() => IsActionRunning = false);
                        ResetSearchCancellationToken();
                    },
                        TaskContinuationOptions.OnlyOnFaulted);
            }
            catch (OperationCanceledException)
            {
                // Any exception thrown while setting up the chain releases the busy flag and
                // clears the source.
                Device.BeginInvokeOnMainThread(() => IsActionRunning = false);
                ResetSearchCancellationToken();
            }
            catch (Exception)
            {
                Device.BeginInvokeOnMainThread(() => IsActionRunning = false);
                ResetSearchCancellationToken();
            }
        }

        private void ResetSearchCancellationToken()
        {
            // Disposes without cancelling and sets null to mark the search idle. It does nothing
            // when the source is already null, so calls from several continuations do no harm.
            lock (_lockCancellation)
            {
                if (_searchCancellationToken == null)
                    return;

                _searchCancellationToken.Dispose();
                _searchCancellationToken = null;
            }
        }

        private void LoadPartsOnDemand()
        {
            // Fetches only when no search is in flight, keeping the same text and appending (reset
            // false) from the current _startParts.
            if (_searchCancellationToken == null)
            {
                ExecuteSearch(_search, false);
            }
        }
    }
}
