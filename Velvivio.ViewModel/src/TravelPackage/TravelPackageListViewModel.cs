using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Velvivio.Model.Document;
using Velvivio.Model.Travel;
using Velvivio.Resource;
using Velvivio.Service.Travel;
using Velvivio.Toolkit.Command;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.ViewModel;
using Velvivio.ViewModel.Messaging.ActionInProgress;
using Velvivio.ViewModel.Messaging.Document;
using Xamarin.Forms;

#pragma warning disable CS1591
namespace Velvivio.ViewModel.TravelPackage
{
    /// <summary>
    /// Lists travel packages matching a search and turns the chosen one, or a typed description,
    /// into a document item sent through the document item messaging service.
    /// </summary>
    public class TravelPackageListViewModel : ViewModelBase, ITravelPackageListViewModel
    {
        /// <summary>
        /// The travel package service
        /// </summary>
        private readonly ITravelPackageService _travelPackageService;

        /// <summary>
        /// The travel options service
        /// </summary>
        private readonly ITravelOptionsService _travelOptionsService;

        /// <summary>
        /// The document item messaging service
        /// </summary>
        private readonly IDocumentItemMessagingService _documentItemMessagingService;

        /// <summary>
        /// Text of the search
        /// </summary>
        private string _search;

        /// <summary>
        /// Check if an action is in progress
        /// </summary>
        private bool _isActionRunning;

        /// <summary>
        /// Check if a calculated package can be added
        /// </summary>
        private bool _canAddCalculatedPackage;

        /// <summary>
        /// Check if the view is in select mode
        /// </summary>
        private bool _isSelectMode;

        /// <summary>
        /// The list of <see cref="TravelPackage">travel packages</see>
        /// </summary>
        private IList<ITravelPackage> _travelPackages;

        /// <summary>
        /// The cancellation token
        /// </summary>
        private readonly object _lockCancellation = new();

        /// <summary>
        /// The cancellation to token source
        /// </summary>
        private CancellationTokenSource _searchCancellationToken;

        public TravelPackageListViewModel(ITravelPackageService travelPackageService,
            ITravelOptionsService travelOptionsService, IDocumentItemMessagingService documentItemMessagingService, 
            IActionInProgressMessagingService actionInProgressMessagingService)
        {
            _travelPackageService = travelPackageService;
            _travelOptionsService = travelOptionsService;
            _documentItemMessagingService = documentItemMessagingService;

            _search = string.Empty;
            _travelPackages = new List<ITravelPackage>();
            // Select mode by default; Initialize decides whether the chosen item is sent as a new
            // selection or as a type change.
            _isSelectMode = true;
            _canAddCalculatedPackage = false;

            AddTravelPackageCommand = new Command<Guid>(AddTravelPackage);
            AddCustomDescriptionCommand = new Command<string>(AddCustomDescription);

            // Another component can set the busy flag through this message.
            actionInProgressMessagingService.BindAction(Subscriber, (_, arg) =>
            {
                IsActionRunning = arg;
            });

            // Workaround! BindAction has to be called BEFORE setting the value to the property IsActionRunning because set accessor 
            // uses the action manager (not yet instantiated due to ctor is not yet completed). Binding are not imediatly, only later, 
            // when the page is displayed. 
            IsActionRunning = false;
        }

        /// <summary>
        /// Command executed when the user choice a travel package in the list
        /// </summary>
        public ICommand AddTravelPackageCommand { get; }

        /// <summary>
        /// Command executed when the user choice another description in the list
        /// </summary>
        public ICommand AddCustomDescriptionCommand { get; }

        /// <summary>
        /// Check if an action is in progress
        /// </summary>
        public bool IsActionRunning
        {
            // Changing the busy flag also changes both derived flags below, so all three are
            // notified together.
            get => _isActionRunning;
            private set
            {
                _isActionRunning = value;
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(CanAddCustomDescription));
                RaisePropertyChanged(nameof(IsResultFound));
            }
        }

        /// <summary>
        /// Get the travel packages
        /// </summary>
        /// <remarks>
        /// This list is filled by the search
        /// </remarks>
        public IList<ITravelPackage> TravelPackages
        {
            get => _travelPackages;
            private set
            {
                _travelPackages = value;
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(IsResultFound));
            }
        }

        /// <summary>
        /// Check if custom description of a travel package can be add
        /// </summary>
        public bool CanAddCustomDescription => !IsActionRunning && !TravelPackages.Any() && !Search.IsNullOrEmpty();

        /// <summary>
        /// Check if anyone has been found
        /// </summary>
        public bool IsResultFound => (!IsActionRunning && Search.IsNullOrEmpty()) || TravelPackages.Any();

        /// <summary>
        /// Text of the search
        /// </summary>
        public string Search
        {
            get => _search;
            set
            {
                _search = value;  
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(CanAddCustomDescription));
                RaisePropertyChanged(nameof(IsResultFound));
                // Every keystroke starts a debounced search.
                ExecuteSearch(value);
            }
        }

        /// <summary>
        /// Initialize the <see cref="TravelPackageListViewModel"/>
        /// </summary>
        /// <param name="isSelectMode">
        /// Check if the view is in select mode
        /// </param>
        /// <param name="showCalculatedPackage">
        /// Check if the calculated package should be proposed
        /// </param>
        public async Task Initialize(bool isSelectMode, bool showCalculatedPackage)
        {
            // The finally clears the busy flag on every path, including the early return when
            // travel options fail to load.
            try
            {
                IsActionRunning = true;

                _isSelectMode = isSelectMode;

                // Check if the travel package calculated will be in the list
                if (showCalculatedPackage)
                {
                    var travelOptionsOrException = await _travelOptionsService.Get().RunOnThread();
                    if (travelOptionsOrException.IsLeft)
                    {
                        _canAddCalculatedPackage = false;
                        return;
                    }

                    // The calculated package is offered only when the travel options define a
                    // starting point.
                    _canAddCalculatedPackage = travelOptionsOrException.R.StartingPoint != Model.Travel.StartingPoint.StartingPointEnum.Disabled;
                }
                else
                {
                    _canAddCalculatedPackage = false;
                }
            }
            finally
            {
                IsActionRunning = false;
            }
        }

        /// <summary>
        /// Execute the search
        /// </summary>
        /// <param name="search">
        /// The text to search
        /// </param>
        public void ExecuteSearch(string search)
        {
            // Set before the delay so the list shows as busy while the user is still typing.
            IsActionRunning = true;

            // Start searching a slight delay so as not to send too many requests
            Debouncer.Init(500, () =>
            {
                // BeginInvokeOnMainThread because of some threading issues
                Device.BeginInvokeOnMainThread(() =>
                {
                    // A search still in flight is cancelled and disposed before a new token is
                    // created, so at most one token is live at a time.
                    lock (_lockCancellation)
                    {
                        // Cancel request in error because user always type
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
                        // Both continuations hang off the search task: the first builds the list on
                        // success, the second clears the busy flag and token when the search fails.
                        lock (_searchCancellationToken)
                        {
                            // WithCancellation: we do nothing after the cancelling action (standard stopping)
                            var searchTask = _travelPackageService.Search(search, _searchCancellationToken).WithCancellation(_searchCancellationToken);
                            searchTask
                                .ContinueWith(t =>
                                    {
                                        // Item1 is passed as the searched text, which
                                        // BuildTravelPackageGroup compares against the current
                                        // search.
                                        BuildTravelPackageGroup(t.Result.Item1, t.Result.Item2);
                                    },
                                    TaskContinuationOptions.OnlyOnRanToCompletion);
                            searchTask.ContinueWith(_ =>
                                {
                                    IsActionRunning = false;
                                    ResetSearchCancellationToken();
                                }, TaskContinuationOptions.OnlyOnFaulted);
                        }
                    }
                    catch (ObjectDisposedException)
                    {
                        // Acknowledge object has been disposed
                    }
                    catch (OperationCanceledException)
                    {
                        // Acknowledge search has been cancelled
                    }
                    catch (Exception e)
                    {
                        IsActionRunning = false;
                        ResetSearchCancellationToken();
                    }
                });
            });
        }

        /// <summary>
        /// Build the travel package group
        /// </summary>
        /// <param name="search">
        /// The searched terms
        /// </param>
        /// <param name="travelPackages">
        /// The travel package find
        /// </param>
        private void BuildTravelPackageGroup(string search, IEnumerable<ITravelPackage> travelPackages)
        {
            // The finally always clears the busy flag and token, even when the result is discarded
            // as stale.
            try
            {
                // Check if it is not a bad timing
                if (_search != search)
                    return;

                var packages = travelPackages.ToList();

                // Add the travel package calculated
                if (string.IsNullOrEmpty(search) && _canAddCalculatedPackage)
                {
                    // Guid.Empty marks the calculated package; AddTravelPackage relies on it.
                    packages.Insert(0, new Velvivio.Model.Travel.TravelPackage(Guid.Empty, AppResources.PackageCalculatedAutomatically));
                }
                
                TravelPackages = packages;
            }
            finally
            {
                IsActionRunning = false;
                ResetSearchCancellationToken();
            }
        }

        /// <summary>
        /// Reset the search cancellation token
        /// </summary>
        private void ResetSearchCancellationToken()
        {
            // Shared with the search start so disposal and replacement of the token do not
            // interleave.
            lock (_lockCancellation)
            {
                if (_searchCancellationToken == null)
                    return;

                _searchCancellationToken.Dispose();
                _searchCancellationToken = null;
            }
        }

        /// <summary>
        /// Add the selected travel package
        /// </summary>
        /// <param name="travelPackageId">
        /// Id of the selected travel package
        /// </param>
        private void AddTravelPackage(Guid travelPackageId)
        {
            IsActionRunning = true;

            DocumentItem documentItem;
            // Separate the calculated package because there are not in the list
            if (travelPackageId == Guid.Empty)
            {
                documentItem = new DocumentItem(Guid.Empty, 0, DateTime.Today, "travel_package", travelPackageId, string.Empty, 0.0, 0.0, true);
            }
            else
            {
                // Single throws if the id is not in the current list, or appears more than once.
                var travelPackage = TravelPackages.Single(s => s.TravelPackageId == travelPackageId);
                // Price and VAT are converted to double for the document item.
                documentItem = new DocumentItem(Guid.Empty, 0, DateTime.Today, "travel_package", travelPackageId, travelPackage.Description, (double)travelPackage.Price, (double)travelPackage.Vat,
                    false);
            }

            // Inform the document manager edit document view model
            if (_isSelectMode)
            {
                _documentItemMessagingService.OnSelectItemType(this, documentItem);
            }
            else
            {
                _documentItemMessagingService.OnChangeItemType(this, documentItem);
            }
        }

        /// <summary>
        /// Add the selected travel package
        /// </summary>
        /// <param name="description">
        /// The selected travel package
        /// </param>
        private void AddCustomDescription(string description)
        {
            IsActionRunning = true;

            // A custom description carries no package id and zero price and VAT.
            var documentItem = new DocumentItem(Guid.Empty, 0, DateTime.Today, "travel_package", Guid.Empty, description, 
                0.0, 0.0, false);

            // Inform the document manager edit document view model
            if (_isSelectMode)
            {
                _documentItemMessagingService.OnSelectItemType(this, documentItem);
            }
            else
            {
                _documentItemMessagingService.OnChangeItemType(this, documentItem);
            }
        }

        private static readonly object Subscriber = new object();
    }
}
