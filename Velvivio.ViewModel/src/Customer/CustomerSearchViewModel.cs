using Velvivio.Model.Customer;
using Velvivio.Model.Customer.Type;
using Velvivio.Model.View;
using Velvivio.Model.View;
using Velvivio.Resource;
using Velvivio.Service.Customer;
using Velvivio.Service;
using Velvivio.Toolkit;
using Velvivio.Toolkit.Command;
using Velvivio.Toolkit.Controls;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.UserMessage;
using Velvivio.ViewModel.Customer.Factory;
using Velvivio.ViewModel.Messaging.ActionInProgress;
using Velvivio.ViewModel.Messaging.Customer;
using Velvivio.ViewModel.Navigation;
using MoreLinq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Velvivio.ViewModel.Customer
{
  public class CustomerSearchViewModel : Toolkit.ViewModel.ViewModelBase, ICustomerSearchViewModel
  {
    #region Constants

    /// <summary>
    /// Page size for every search call. _startCustomers moves forward by this amount after each
    /// page, so after three pages the next request starts at 300.
    /// </summary>
    private const int COUNT_CUSTOMERS = 100;

    #endregion Constants

    #region Fields

    private readonly ICustomerService _customerService;
    private readonly ICustomerThumbnailViewModelFactory _customerInfoCardViewModelFactory;

    /// <summary>
    /// One key object shared by every instance of this class, used for all three message bindings
    /// below.
    /// </summary>
    private static readonly object Subscriber = new object();

    private int _startCustomers;

    private bool _isEndOfList;
    private bool _isActionRunning;

    private string _search;
    private ExtendedObservableCollection<ICustomerThumbnailViewModel> _customers = new ExtendedObservableCollection<ICustomerThumbnailViewModel>();
    private int _customersCount;

    private CancellationTokenSource _searchCancellationToken;
    private readonly object _lockCancellation = new object();

    #endregion Fields

    #region Constructor

    public CustomerSearchViewModel(ICustomerService customerService,
                                   ICustomerMessagingService customerMessagingService,
                                   IActionInProgressMessagingService actionInProgressMessagingService,
                                   ICustomerThumbnailViewModelFactory customerInfoCardViewModelFactory,
                                   INavigationManager navigationManager)
    {
      _customerService = customerService;
      _customerInfoCardViewModelFactory = customerInfoCardViewModelFactory;

      _search = string.Empty;

      // Paging is allowed only while more results remain and no other action is running.
      LoadCustomersOnDemandCommand = new Command(LoadCustomersOnDemand, () => !IsEndOfList && !IsActionRunning);

      // Creating a customer is disabled in read-only configuration and while any action runs.
      CreateCustomerCommand = new AsyncCommand(navigationManager.ShowCreateCustomer, () => !Resource.Configuration.IsReadonly && !IsActionRunning);

      // customer update
      customerMessagingService.BindCustomerUpdate(Subscriber, (_, customer) =>
      {
        // Only a customer already in the loaded list is refreshed in place. Updates for customers
        // that are not shown are ignored.
        var customerViewModel = CustomersFound.FirstOrDefault(x => x.CustomerInfo.Id == customer.Id);
        if (customerViewModel is null)
          return;
        customerViewModel.Update(customer);
      });
      
      // customer create : refresh the list of customers
      customerMessagingService.BindCustomerCreate(Subscriber, (_, _) =>
      {
        // A new customer can land anywhere in the sorted results, so the offset goes back to zero
        // and the search re-runs at once, replacing the list.
        _startCustomers = 0;
        ExecuteSearch(_search, true, true);
      });

      // action
      actionInProgressMessagingService.BindAction(Subscriber, (_, value) => IsActionRunning = value);

      // Starts as busy so both commands stay disabled until Initialization's finally clears the
      // flag.
      IsActionRunning = true;
    }

    #endregion Constructor

    #region Initialization

    public CustomInitialization Initialization()
    {
      return CustomInitialization.CreatePostInit(async () =>
      {
        try
        {
          // update data
          IsActionRunning = true;

          _startCustomers = 0;

          // The first load uses its own token source, not _searchCancellationToken, so
          // ExecuteSearch cannot cancel it and LoadCustomersOnDemand does not see it as running.
          var (search, customersCount, customersFound) = await _customerService.Search(Search, _startCustomers, COUNT_CUSTOMERS, new CancellationTokenSource()).RunOnThread();

          // Null entries are dropped and the rest are sorted by SortableName before wrapping. The
          // sort covers only this page, not the whole result set.
          var customers = await Task.Run(() => customersFound.Where(x => x is not null).OrderBy(x => x.SortableName).Select(_customerInfoCardViewModelFactory.CreateViewModel).ToList());
          CustomersFound.AddRange(customers, true);
          RaisePropertyChanged(nameof(IsResultFound));
          _startCustomers += COUNT_CUSTOMERS;
          CustomersCount = customersCount;
          // The end is reached when the loaded count equals the server total. For example, a total
          // of 250 is reached after the third page of 100.
          IsEndOfList = CustomersFound.Count == customersCount;
        }
        finally
        {
          IsActionRunning = false;
        }
      });
    }

    #endregion Initialization

    #region Properties

    #region IsActionRunning

    public bool IsActionRunning
    {
      get => _isActionRunning;
      set
      {
        _isActionRunning = value;
        RaisePropertyChanged();
        // Both commands depend on this flag, so their CanExecute must be re-evaluated on every
        // change.
        LoadCustomersOnDemandCommand?.ChangeCanExecute();
        CreateCustomerCommand?.ChangeCanExecute();
      }
    }
    #endregion IsActionRunning

    #region ResultCount
    public string ResultCount => string.Format(AppResources.NumberOfResults, CustomersCount);

    #endregion ResultCount

    #region CustomersCount

    public int CustomersCount
    {
      get => _customersCount;
      private set
      {
        _customersCount = value;
        RaisePropertyChanged();
        RaisePropertyChanged(nameof(ResultCount));
      }
    }

    #endregion CustomersCount

    #region CustomersFound

    public ExtendedObservableCollection<ICustomerThumbnailViewModel> CustomersFound
    {
      get => _customers;
      private set
      {
        _customers = value;
        RaisePropertyChanged(nameof(IsResultFound));
        RaisePropertyChanged();
      }
    }

    #endregion CustomersFound

    #region LoadCustomersOnDemandCommand

    public ICommand LoadCustomersOnDemandCommand { get; }

    #endregion LoadCustomersOnDemandCommand

    #region CreateCustomerCommand

    public IAsyncCommand CreateCustomerCommand { get; }

    #endregion CreateCustomerCommand

    #region Search

    public string Search
    {
      get => _search;
      set
      {
        // A null value becomes empty, so IsResultFound and the search comparisons in
        // BuildCustomers never see null.
        if (value.IsNullOrEmpty())
          value = string.Empty;

        _search = value;
        RaisePropertyChanged();
        RaisePropertyChanged(nameof(IsResultFound));

        // After the view is loaded, an event of the search bar manage the execution of the search (avoid multiple research the time of the page loading)
        if (!IsAppeared)
          return;

        // A changed search text restarts paging from the first page.
        _startCustomers = 0;
        // Search with executeNow at false, because the search bar of telerik doesn't manage focus during text change, so we add a debonce on ExecuteSearch
        ExecuteSearch(value, false, true);
      }
    }

    /// <summary>
    /// An empty search counts as "found", so the no-result state appears only for a real query.
    /// </summary>
    public bool IsResultFound => Search.IsNullOrEmpty() || CustomersFound.Any();

    #endregion Search

    #region IsEndOfList

    public bool IsEndOfList
    {
      get => _isEndOfList;
      private set
      {
        _isEndOfList = value;
        RaisePropertyChanged();
        LoadCustomersOnDemandCommand?.ChangeCanExecute();
      }
    }

    #endregion IsEndOfList

    #region IsAppeared

    public bool IsAppeared { get; set; }

    #endregion IsAppeared

    #endregion Properties

    #region Public Method

    /// <summary>
    /// executeNow selects no delay or a 500 ms debounce. reset replaces the list when true and
    /// appends a page when false.
    /// </summary>
    public void ExecuteSearch(string search, bool executeNow, bool reset)
    {
      IsActionRunning = true;

      Debouncer.Init(executeNow ? 0 : 500,
      () =>
      {
        // The token swap and the service call run on the main thread once the debounce delay has
        // passed.
        Device.BeginInvokeOnMainThread(() =>
        {
          // Initialize the cancellationToken
          lock (_lockCancellation)
          {
            if (_searchCancellationToken is not null)
            {
              // Any search still running is cancelled and disposed before a new token is created,
              // so only the latest search can complete.
              try { _searchCancellationToken.Cancel(); }
              finally { _searchCancellationToken.Dispose(); _searchCancellationToken = null; }
            }
            _searchCancellationToken = new CancellationTokenSource();
          }

          try
          {
            lock (_searchCancellationToken)
            {
              // On success the page is built. On fault the busy flag and the token are cleared so
              // paging can resume.
              var searchTask = _customerService.Search(search, _startCustomers, COUNT_CUSTOMERS, _searchCancellationToken).WithCancellation(_searchCancellationToken);
              searchTask.ContinueWith(t => { BuildCustomers(t.Result.Item1, t.Result.Item2, t.Result.Item3, reset); }, TaskContinuationOptions.OnlyOnRanToCompletion);
              searchTask.ContinueWith(_ => { IsActionRunning = false; ResetSearchCancellationToken(); }, TaskContinuationOptions.OnlyOnFaulted);
            }
          }
          catch (ObjectDisposedException) { /* Task execution cancelled */ }
          catch (OperationCanceledException) { /* Task execution cancelled */ }
          catch (Exception)
          {
            IsActionRunning = false;
            ResetSearchCancellationToken();
          }
        });
      });
    }

    #endregion Public Method

    #region Private Method

    /// <summary>
    /// A null token means no search is in flight. Paging during a search would request the same
    /// page twice.
    /// </summary>
    private void LoadCustomersOnDemand()
    {
      // Execute this method to load new customers only if the current search is finished and if it's not already exist a new search
      // It's avoid to load the same customers by pagination during the same search
      if (_searchCancellationToken is null)
        ExecuteSearch(_search, true, false);
    }

    private void BuildCustomers(string search, int totalCustomers, IEnumerable<ICustomerInfo> customers, bool reset)
    {
      try
      {
        Task.Run(() => customers.Where(x => x is not null).OrderBy(x => x.SortableName).Select(_customerInfoCardViewModelFactory.CreateViewModel).ToList()).WithCancellation(_searchCancellationToken)
            .ContinueWith(t =>
            {
              // If the search text has changed, we don't need to continue
              if (_search != search)
                return;

              // The offset moves forward before the items are added on the main thread.
              _startCustomers += COUNT_CUSTOMERS;
              Device.BeginInvokeOnMainThread(() =>
              {
                // This task can contains viewModels for a search value, but if this task is completed while the returned search value is not equal to the current search,
                // it's safer to reset the list, on the other hand, if we doesn't reset the list, we continue the pagination on the last search executed :
                // For exemple, if the user was at the 3rd page on the first search and on the seconde page for the seconde search, the customers for the seconde search are at the 6th page.
                CustomersFound.AddRange(t.Result, reset);
                RaisePropertyChanged(nameof(IsResultFound));

                CustomersCount = totalCustomers;
                // Compared after the add, so it uses the list size that includes this page.
                IsEndOfList = CustomersFound.Count == totalCustomers;
              });

              IsActionRunning = false;
              ResetSearchCancellationToken();
            }, TaskContinuationOptions.OnlyOnRanToCompletion)
            .ContinueWith(_ => { if (_search == search) { IsActionRunning = false; ResetSearchCancellationToken(); } }, TaskContinuationOptions.OnlyOnCanceled)
            .ContinueWith(_ => { IsActionRunning = false; ResetSearchCancellationToken(); }, TaskContinuationOptions.OnlyOnFaulted);
      }
      catch (OperationCanceledException) { IsActionRunning = false; ResetSearchCancellationToken(); /* Task execution cancelled */ }
      catch (Exception) { IsActionRunning = false; ResetSearchCancellationToken(); }
    }

    /// <summary>
    /// Takes the same lock as the token swap in ExecuteSearch, so a reset cannot interleave with
    /// creating a new token.
    /// </summary>
    private void ResetSearchCancellationToken()
    {
      lock (_lockCancellation)
      {
        if (_searchCancellationToken is null)
          return;
        _searchCancellationToken.Dispose();
        _searchCancellationToken = null;
      }
    }

    #endregion Private Method
  }
}
