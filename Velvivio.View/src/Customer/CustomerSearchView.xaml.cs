/*
 * Customer search page that binds to its view model, reruns the current search when a cache update
 * signal arrives, and turns a list selection into a call to a callback supplied by its caller.
 * Initialization stores that callback; until it is called, a selection finishes without doing
 * anything. The cache callback is registered on the first appearance only, guarded by the view
 * model's IsAppeared flag. It is released on disappearance only when the navigation manager's
 * IsLast check for this view and IPlanningView passes. A blocked customer needs confirmation
 * before the callback runs.
 */
using System;
using System.Collections.Specialized;
using System.Threading.Tasks;
using Velvivio.Model.Customer;
using Velvivio.Model.View;
using Velvivio.Resource;
using Velvivio.Service.Messaging.Cache;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.UserMessage;
using Velvivio.ViewModel.Customer;
using Velvivio.ViewModel.Navigation;
using Xamarin.Forms;

namespace Velvivio.View.Customer
{
    public partial class CustomerSearchView : ContentPage, ICustomerSearchView
    {
        #region Fields
        
        /// <summary>
        /// Static, so every instance of this page shares one key when binding and unbinding the
        /// cache update callback.
        /// </summary>
        private static readonly object Subscriber = new();
        private readonly ICustomerSearchViewModel _customerSearchViewModel;
        private readonly ICacheMessagingService _cacheMessagingService;
        private readonly INavigationManager _navigationManager;
        private readonly IUserMessageManager _userMessageManager;
        private Func<ICustomerInfo, Task> _callbackCustomerSelected;

        #endregion
    
        #region Constructors

        public CustomerSearchView(ICustomerSearchViewModel customerSearchViewModel,
            ICacheMessagingService cacheMessagingService,
            INavigationManager navigationManager,
            IUserMessageManager userMessageManager)
        {
            InitializeComponent();

            _customerSearchViewModel = customerSearchViewModel;
            _cacheMessagingService = cacheMessagingService;
            _navigationManager = navigationManager;
            _userMessageManager = userMessageManager;
            BindingContext = _customerSearchViewModel;
            CustomersListView.SelectionChanged += SelectionChanged;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Stores the selection callback and returns the view model's own initialization result
        /// unchanged.
        /// </summary>
        public CustomInitialization Initialization(Func<ICustomerInfo, Task> callbackCustomerSelected)
        {
            _callbackCustomerSelected = callbackCustomerSelected;
            return _customerSearchViewModel.Initialization();
        }

        protected override void OnAppearing()
        {
            // IsAppeared lives on the view model, so returning to this page does not register a
            // second cache callback.
            if (!_customerSearchViewModel.IsAppeared)
            {
                _customerSearchViewModel.IsAppeared = true;
                _cacheMessagingService.BindUpdateCache(Subscriber, sender =>
                {
                    // Reruns the search only when the search box has text; the search value itself
                    // comes from the view model's Search property.
                    if (!CustomerSearch.Text.IsNullOrEmpty())
                    {
                        _customerSearchViewModel.ExecuteSearch(_customerSearchViewModel.Search, true, true);
                    }
                });
            }
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            if (_navigationManager.IsLast<ICustomerSearchView, IPlanningView>())
            {
                _cacheMessagingService.UnbindUpdateCache(Subscriber);
                
            }
        }
        
        #endregion
        
        #region Events
        
        private async void SelectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only an Add action goes on; removals and resets return early.
            if (e.Action != NotifyCollectionChangedAction.Add)
            {
                return;
            }

            var obj = CustomersListView.SelectedItem;
            if (obj is not ICustomerThumbnailViewModel customerSelected)
            {
                return;
            }

            // The selection is cleared and the search box unfocused before any dialog or callback
            // runs.
            CustomersListView.SelectedItems.Clear();
            CustomerSearch.Unfocus();
            if (customerSelected.CustomerInfo.IsBlocked)
            {
                if (!await _userMessageManager.Dialog.DisplayAlert(AppResources.BlockedCustomer, AppResources.DoYouWantContinueWithBlockedCustomer, AppResources.Yes, AppResources.No))
                {
                    return;
                }
            }
            // A missing callback gives a completed task, so the await never receives null.
            await (_callbackCustomerSelected?.Invoke(customerSelected.CustomerInfo) ?? Task.CompletedTask);
        }
        
        #endregion
    }
}
