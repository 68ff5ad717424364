/*
 * Code-behind for the service delivery list page. It binds the injected view model, passes the
 * selection mode through Initialize, and focuses the search box whenever the page appears. While
 * visible, the page subscribes to cache updates so that each update re-runs the current search;
 * the subscription ends when the page disappears.
 */
using Velvivio.Model.View;
using Velvivio.Service.Messaging.Cache;
using Velvivio.ViewModel.ServiceDelivery;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvivio.View.ServiceDelivery
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ServiceDeliveryListView : ContentPage, IServiceDeliveryListView
    {
        private readonly IServiceDeliveryListViewModel _serviceDeliveriesViewModel;
        private readonly ICacheMessagingService _cacheMessagingService;

        /// <summary>
        /// Static subscription key shared by every instance of this page, so binding and unbinding
        /// always target the same key whichever instance does them.
        /// </summary>
        private static readonly object Subscriber = new object();

        #region Constructor

        public ServiceDeliveryListView(IServiceDeliveryListViewModel serviceDeliveriesViewModel, ICacheMessagingService cacheMessagingService)
        {
            InitializeComponent();

            _serviceDeliveriesViewModel = serviceDeliveriesViewModel;
            _cacheMessagingService = cacheMessagingService;

            BindingContext = _serviceDeliveriesViewModel;
        }

        #endregion

        #region Public methods

        public void Initialize(bool isSelectMode)
        {
            _serviceDeliveriesViewModel.Initialize(isSelectMode);
        }

        #endregion

        #region Lifecycle

        protected override void OnAppearing()
        {
            base.OnAppearing();

            Search.Focus();

            // Bound on every appearance and unbound on every disappearance, so the search callback
            // fires only while the page is visible. The callback reuses the current Search text so
            // results refresh without changing the query.
            _cacheMessagingService.BindUpdateCache(Subscriber, (sender) =>
            {
                _serviceDeliveriesViewModel.ExecuteSearch(_serviceDeliveriesViewModel.Search);
            });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            _cacheMessagingService.UnbindUpdateCache(Subscriber);
        }

        #endregion
    }
}
