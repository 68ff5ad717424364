/*
 * Lists labor prices, in normal or select mode, bound to its view model. While the page is visible
 * it subscribes to cache update messages and reruns the current search on each one, so results
 * follow the refreshed cache. It unsubscribes when the page disappears.
 */
using Velvivio.Model.View;
using Velvivio.Service.Messaging.Cache;
using Velvivio.Service.Messaging.Cache;
using Velvivio.ViewModel.LaborPrice;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace Velvivio.View.LaborPrice
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LaborPriceListView : ContentPage, ILaborPriceListView
    {
        /// <summary>
        /// A static key, so every instance of this page binds and unbinds cache updates under the
        /// same subscriber.
        /// </summary>
        private static readonly object Subscriber                          = new object();
        private readonly        ILaborPriceListViewModel _laborPriceListViewModel;
        private readonly        ICacheMessagingService   _cacheMessagingService;

        public LaborPriceListView(ILaborPriceListViewModel laborPriceListViewModel, ICacheMessagingService cacheMessagingService)
        {
            InitializeComponent();
            _laborPriceListViewModel = laborPriceListViewModel;
            _cacheMessagingService = cacheMessagingService;
            BindingContext           = _laborPriceListViewModel;
        }

        /// <summary>
        /// Must be called by whoever opens the page to set select mode; the view model does the
        /// rest.
        /// </summary>
        public void Initialize(bool isSelectMode)
        {
            _laborPriceListViewModel.Initialize(isSelectMode);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            Search.Focus();
            // Re-executes the search with the text currently held in the view model's Search
            // property.
            _cacheMessagingService.BindUpdateCache(Subscriber, sender => {
                _laborPriceListViewModel.ExecuteSearch(_laborPriceListViewModel.Search);
            });
        }
        
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            _cacheMessagingService.UnbindUpdateCache(Subscriber);
        }
    }
}
