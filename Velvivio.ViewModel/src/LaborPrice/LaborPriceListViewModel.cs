/*
 * Searches labor prices as the user types and turns a chosen price, or free text when nothing
 * matches, into a document item sent through the messaging service. Setting Search raises its
 * change notices and calls ExecuteSearch, which hands the work to Toolkit.Command.Debouncer with a
 * value of 500. The debounced work then cancels and disposes any earlier CancellationTokenSource
 * on the main thread, creates a new one and starts the service search. A completed search goes to
 * BuildLaborPriceGroup, which sorts the results into LaborPrices, while a faulted one only clears
 * the busy flag and token. _searchCancellationToken is shared by these steps and swapped under
 * _lockCancellation, and Initialize decides whether picks are sent as a selection or a change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Velvivio.Model.Document;
using Velvivio.Model.LaborPrice;
using Velvivio.Service.LaborPrice;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.ViewModel;
using Velvivio.ViewModel.Messaging.Document;
using Xamarin.Forms;

namespace Velvivio.ViewModel.LaborPrice
{
    public class LaborPriceListViewModel : ViewModelBase, ILaborPriceListViewModel
    {
        private readonly ILaborPriceService _laborPriceService;
        private readonly IDocumentItemMessagingService _documentItemMessagingService;

        private string _search;
        /// <summary>
        /// Busy flag shown to the view; CanAddCustomDescription and IsResultFound both depend on
        /// it, so its setter re-raises them.
        /// </summary>
        private bool _isActionRunning;
        private bool _isSelectMode;

        private IList<ILaborPrice> _laborPrices;
        /// <summary>
        /// Token of the search currently in flight, or null when none is running; it is replaced on
        /// each debounced search and disposed when results arrive or the search fails.
        /// </summary>
        private CancellationTokenSource _searchCancellationToken;

        /// <summary>
        /// Guards replacing and disposing _searchCancellationToken, which both the search start and
        /// ResetSearchCancellationToken do.
        /// </summary>
        private readonly object _lockCancellation = new object();

        public LaborPriceListViewModel(ILaborPriceService laborPriceService, IDocumentItemMessagingService documentItemMessagingService)
        {
            _laborPriceService = laborPriceService;
            _documentItemMessagingService = documentItemMessagingService;

            _search = string.Empty;
            _laborPrices = new List<ILaborPrice>();
            // Defaults to selection mode until Initialize says otherwise.
            _isSelectMode = true;

            AddLaborPriceCommand = new Command<Guid>(AddLaborPrice);
            AddCustomDescriptionCommand = new Command<string>(AddCustomDescription);

            IsActionRunning = false;
        }

        public ICommand AddLaborPriceCommand { get; }

        public ICommand AddCustomDescriptionCommand { get; }

        public bool IsActionRunning
        {
            get => _isActionRunning;
            private set
            {
                _isActionRunning = value;
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(CanAddCustomDescription));
                RaisePropertyChanged(nameof(IsResultFound));
            }
        }

        public IList<ILaborPrice> LaborPrices
        {
            get => _laborPrices;
            private set
            {
                _laborPrices = value;
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(IsResultFound));
            }
        }

        /// <summary>
        /// True only when idle, with text typed and no results; for example a finished search for
        /// "abc" that returned an empty list lets the user add "abc" as a custom description.
        /// </summary>
        public bool CanAddCustomDescription => !IsActionRunning && !LaborPrices.Any() && !Search.IsNullOrEmpty();

        /// <summary>
        /// True for an idle, empty search box or whenever results exist; a search running with text
        /// typed and no results yet gives false.
        /// </summary>
        public bool IsResultFound => (!IsActionRunning && Search.IsNullOrEmpty()) || LaborPrices.Any();

        public string Search

        {
            get => _search;
            set
            {
                _search = value;
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(CanAddCustomDescription));
                RaisePropertyChanged(nameof(IsResultFound));

                // Every assignment starts a search, so each keystroke goes through the debounced
                // path.
                ExecuteSearch(value);
            }
        }

        public void Initialize(bool isSelectMode)
        {
            _isSelectMode = isSelectMode;
        }

        public void ExecuteSearch(string search)
        {
            // Set at once so the view shows work pending while the debounce delay runs.
            IsActionRunning = true;

            Toolkit.Command.Debouncer.Init(
                500,
                () =>
                {
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                    {
                        lock (_lockCancellation)
                        {
                            // Cancels the previous search before the new one is started, so an
                            // older request can be abandoned.
                            if (_searchCancellationToken != null)
                            {
                                try
                                {
                                    _searchCancellationToken?.Cancel();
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
                                // The service gets both the text and the token, and the task is
                                // also wrapped with the same token; the result tuple carries the
                                // searched text in Item1 and the matches in Item2.
                                var searchTask = _laborPriceService.Search(search, _searchCancellationToken)
                                    .WithCancellation(_searchCancellationToken);
                                // A cancelled task runs neither continuation; only completion or
                                // fault is handled here.
                                searchTask.ContinueWith(
                                        (t) =>
                                        {
                                            BuildLaborPriceGroup(t.Result.Item1, t.Result.Item2);
                                        },
                                        TaskContinuationOptions.OnlyOnRanToCompletion);
                                searchTask.ContinueWith(
                                        (_) =>
                                        {
                                            IsActionRunning = false;
                                            ResetSearchCancellationToken();
                                        },
                                        TaskContinuationOptions.OnlyOnFaulted);
                            }
                        }
                        catch (ObjectDisposedException)
                        {
                        }
                        catch (OperationCanceledException)
                        {
                        }
                        catch (Exception)
                        {
                            // Covers failures thrown while starting the search, as opposed to
                            // faults of the task, which the OnlyOnFaulted continuation handles.
                            IsActionRunning = false;
                            ResetSearchCancellationToken();
                        }
                    });
                });
        }

        private void BuildLaborPriceGroup(string search, IEnumerable<ILaborPrice> laborPrices)
        {
            try
            {
                // Drops results for text that is no longer current; if "pa" returns after the user
                // typed "pai", the "pa" list is not shown.
                if (_search != search)
                {
                    return;
                }

                // Prices that are the default for the connected user come first, because
                // descending order puts true before false; the rest are ordered by description.
                LaborPrices = laborPrices
                    .OrderByDescending(lp => lp.IsDefaultForConnectedUser)
                    .ThenBy(lp => lp.Description)
                    .ToList();
            }
            finally
            {
                IsActionRunning = false;
                ResetSearchCancellationToken();
            }
        }

        /// <summary>
        /// Safe to call when no token exists, since both the fault path and BuildLaborPriceGroup
        /// call it.
        /// </summary>
        private void ResetSearchCancellationToken()
        {
            lock (_lockCancellation)
            {
                if (_searchCancellationToken == null)
                {
                    return;
                }

                _searchCancellationToken.Dispose();
                _searchCancellationToken = null;
            }
        }

        private void AddLaborPrice(Guid laborPriceId)
        {
            IsActionRunning = true;

            try
            {
                // Single throws if the id is missing from the current list or appears twice; the
                // finally block still clears the busy flag.
                var laborPrice = LaborPrices.Single(s => s.LaborPriceId == laborPriceId);
                // The item carries the price id, its description, and price and VAT cast to double
                // under the "labor_price" type.
                var documentItem = new DocumentItem(Guid.Empty, 0, DateTime.Today, "labor_price", laborPriceId, laborPrice.Description, (double)laborPrice.Price, (double)laborPrice.Vat, false);

                // Selection mode reports a new item choice; otherwise the item replaces the type
                // of an existing one.
                if (_isSelectMode)
                {
                    _documentItemMessagingService.OnSelectItemType(this, documentItem);
                }
                else
                {
                    _documentItemMessagingService.OnChangeItemType(this, documentItem);
                }
            }
            finally
            {
                IsActionRunning = false;
            }
        }

        private void AddCustomDescription(string description)
        {
            IsActionRunning = true;

            try
            {
                // A free-text item has an empty id and zero price and VAT, since no price list
                // entry backs it.
                var documentItem = new DocumentItem(Guid.Empty, 0, DateTime.Today, "labor_price", Guid.Empty, description, 0, 0, false);

                if (_isSelectMode)
                {
                    _documentItemMessagingService.OnSelectItemType(this, documentItem);
                }
                else
                {
                    _documentItemMessagingService.OnChangeItemType(this, documentItem);
                }
            }
            finally
            {
                IsActionRunning = false;
            }
        }
    }
}
