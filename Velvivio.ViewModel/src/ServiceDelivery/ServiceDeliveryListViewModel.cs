/*
 * Lets the user search service deliveries and turn a chosen one, or a free-text description, into
 * a document item sent through the document item messaging service. Each Search assignment calls
 * ExecuteSearch, which marks the view model busy, defers through Debouncer, then on the main
 * thread replaces the current cancellation token source and starts the service search. Only a
 * continuation whose token source is still current may publish results and clear the busy flag, so
 * an older search finishing late cannot overwrite a newer one. IsActionRunning, ServiceDeliveries
 * and Search feed the two computed flags, and each of their setters re-raises them.
 */
using Velvivio.Service.ServiceDelivery;
using Velvivio.Toolkit.Command;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.ViewModel;
using Velvivio.ViewModel.Messaging.Document;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Velvivio.ViewModel.ServiceDelivery
{
    public class ServiceDeliveryListViewModel : ViewModelBase, IServiceDeliveryListViewModel
    {
        #region Private readonly fields

        private readonly IServiceDeliveryService _serviceDeliveryService;
        private readonly IDocumentItemMessagingService _documentItemMessagingService;
        #endregion

        #region Private fields

        private string _search;
        private bool _isActionRunning;
        private bool _isSelectMode;
        private IList<Model.ServiceDelivery.IServiceDelivery> _serviceDeliveries;
        #endregion

        #region Constructors

        public ServiceDeliveryListViewModel(IServiceDeliveryService serviceDeliveryService, IDocumentItemMessagingService documentItemMessagingService)
        {
            _serviceDeliveryService = serviceDeliveryService;
            _documentItemMessagingService = documentItemMessagingService;

            _search = string.Empty;
            _serviceDeliveries = new List<Model.ServiceDelivery.IServiceDelivery>();
            // Select mode is on until Initialize says otherwise; it decides which messaging call
            // AddServiceDelivery and AddCustomDescription make.
            _isSelectMode = true;

            AddServiceDeliveryCommand = new Command<Guid>(AddServiceDelivery);
            AddCustomDescriptionCommand = new Command<string>(AddCustomDescription);

            IsActionRunning = false;
        }
        #endregion

        #region Public properties

        public System.Windows.Input.ICommand AddServiceDeliveryCommand { get; }
        public System.Windows.Input.ICommand AddCustomDescriptionCommand { get; }

        /// <summary>
        /// Re-raises both computed flags because each of them reads IsActionRunning.
        /// </summary>
        public bool IsActionRunning 
        {
            get => _isActionRunning;
            private set
            {
                _isActionRunning = value;
                RaisePropertyChanged(nameof(IsActionRunning));
                RaisePropertyChanged(nameof(CanAddCustomDescription));
                RaisePropertyChanged(nameof(IsResultFound));
            }
        }

        public IList<Model.ServiceDelivery.IServiceDelivery> ServiceDeliveries
        {
            get => _serviceDeliveries;
            private set
            {
                _serviceDeliveries = value;
                RaisePropertyChanged(nameof(ServiceDeliveries));
                RaisePropertyChanged(nameof(IsResultFound));
            }
        }

        /// <summary>
        /// True only when idle, with no results and a non-empty search; e.g. a search for "xyz"
        /// that found nothing gives true once it has finished, but false while it is still running.
        /// </summary>
        public bool CanAddCustomDescription => !IsActionRunning && !ServiceDeliveries.Any() && !Search.IsNullOrEmpty();
        /// <summary>
        /// True when idle with an empty search or when any result is present; a non-empty search
        /// that is still running, or that found nothing, gives false.
        /// </summary>
        public bool IsResultFound => (!IsActionRunning && Search.IsNullOrEmpty()) || ServiceDeliveries.Any();

        public string Search
        {
            get => _search;
            set
            {
                _search = value;
                RaisePropertyChanged(nameof(Search));
                RaisePropertyChanged(nameof(CanAddCustomDescription));
                RaisePropertyChanged(nameof(IsResultFound));

                // Every assignment, even of the same text, starts a new search cycle after the
                // property notifications are raised.
                ExecuteSearch(value);
            }
        }
        #endregion

        #region Public methods

        public void Initialize(bool isSelectMode)
        {
            _isSelectMode = isSelectMode;
        }

        public void ExecuteSearch(string search)
        {
            // Set before the deferred work so the busy state shows at once;
            // BuildServiceDeliveryGroup or one of the failure paths clears it again.
            IsActionRunning = true;
            Debouncer.Init(dueTime: 500, () =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    CancellationTokenSource searchCancellationToken;
                    // Cancels and disposes the previous search's source before installing a new
                    // one, so any continuation of the older search finds a different source in the
                    // field and does nothing.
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
                        // Local copy captured by the continuations; comparing it with the field
                        // later tells whether this search is still the latest.
                        searchCancellationToken = _searchCancellationToken;
                    }

                    // Disposal or cancellation raised while starting the search is ignored and
                    // leaves the busy flag as it is; any other exception clears the flag and the
                    // token.
                    try
                    {
                        lock (searchCancellationToken)
                        {
                            _serviceDeliveryService.Search(search, searchCancellationToken)
                                                   .WithCancellation(searchCancellationToken)
                                                   .ContinueWith(t =>
                                                   {
                                                       lock (_lockCancellation)
                                                       {
                                                           // A search superseded by a newer one skips
                                                           // publishing; the newer search owns the busy flag
                                                           // and the token.
                                                           if (_searchCancellationToken == searchCancellationToken)
                                                           {
                                                               // Item1 is the search text the results belong to and
                                                               // Item2 the results, matching
                                                               // BuildServiceDeliveryGroup's parameters. That
                                                               // method calls ResetSearchCancellationToken, which
                                                               // takes _lockCancellation again; Monitor locks are
                                                               // reentrant on the same thread, so this does not
                                                               // deadlock.
                                                               BuildServiceDeliveryGroup(t.Result.Item1, t.Result.Item2);
                                                           }
                                                       }
                                                   }, TaskContinuationOptions.OnlyOnRanToCompletion)
                                                   .ContinueWith(_ =>
                                                   {
                                                       // This runs only when the search or its result
                                                       // handling faults or is cancelled; that path must
                                                       // clear the busy flag itself unless a newer search
                                                       // has taken over.
                                                       lock (_lockCancellation)
                                                       {
                                                           if (_searchCancellationToken == searchCancellationToken)
                                                           {
                                                               IsActionRunning = false;
                                                               ResetSearchCancellationToken();
                                                           }
                                                       }
                                                   }, TaskContinuationOptions.NotOnRanToCompletion);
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
                        IsActionRunning = false;
                        ResetSearchCancellationToken();
                    }
                });
            });
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Publishes results only if they belong to the text currently in Search; e.g. typing "ab"
        /// and then "abc" drops a late result for "ab". The finally clears the busy flag and the
        /// token in either case.
        /// </summary>
        private void BuildServiceDeliveryGroup(string search, IEnumerable<Model.ServiceDelivery.IServiceDelivery> serviceDeliveries)
        {
            try
            {
                if(_search != search)
                {
                    return;
                }

                // Assigned through the setter so that IsResultFound is re-raised with the new
                // list.
                ServiceDeliveries = serviceDeliveries.ToList();
            }
            finally
            {
                IsActionRunning = false;
                ResetSearchCancellationToken();
            }
        }

        /// <summary>
        /// Guards _searchCancellationToken; every read, swap and dispose of that field happens
        /// under this lock.
        /// </summary>
        private readonly object _lockCancellation = new object();
        private CancellationTokenSource _searchCancellationToken;

        /// <summary>
        /// Disposes and clears the current source; a null field means it is already reset, so
        /// repeated calls do nothing.
        /// </summary>
        private void ResetSearchCancellationToken()
        {
            lock (_lockCancellation)
            {
                if(_searchCancellationToken is null)
                {
                    return;
                }

                _searchCancellationToken.Dispose();
                _searchCancellationToken = null;
            }
        }

        private void AddServiceDelivery(Guid serviceDeliveryId)
        {
            IsActionRunning = true;

            try
            {
                // Single throws if the id matches no item, or more than one, in the current list;
                // the finally still clears the busy flag.
                var serviceDelivery = ServiceDeliveries.Single(s => s.ServiceDeliveryId == serviceDeliveryId);
                // The service delivery's id, its description, and its price and VAT converted to
                // double fill the item; the other arguments are fixed values.
                var documentItem = new Model.Document.DocumentItem(Guid.Empty,
                                                                   0,
                                                                   DateTime.Today,
                                                                   "service_delivery",
                                                                   serviceDeliveryId,
                                                                   serviceDelivery.Description,
                                                                   (double)serviceDelivery.Price,
                                                                   (double)serviceDelivery.Vat,
                                                                   false);

                // Exactly one message goes out per call: OnSelectItemType in select mode,
                // OnChangeItemType otherwise.
                if (_isSelectMode)
                {
                    _documentItemMessagingService.OnSelectItemType(this, documentItem);

                    return;
                }

                _documentItemMessagingService.OnChangeItemType(this, documentItem);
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
                // Same shape as AddServiceDelivery's item, but with Guid.Empty in place of a
                // delivery id and zero price and VAT, since only the text is known.
                var documentItem = new Model.Document.DocumentItem(Guid.Empty,
                                                                   0,
                                                                   DateTime.Today,
                                                                   "service_delivery",
                                                                   Guid.Empty,
                                                                   description,
                                                                   0,
                                                                   0,
                                                                   false);

                if (_isSelectMode)
                {
                    _documentItemMessagingService.OnSelectItemType(this, documentItem);

                    return;
                }

                _documentItemMessagingService.OnChangeItemType(this, documentItem);
            }
            finally
            {
                IsActionRunning = false;
            }
        }
        #endregion
    }
}
