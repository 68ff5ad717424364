/*
 * Code-behind for the travel package list page. It binds the injected view model and, while the
 * page is visible, re-runs the current search on every cache update notification. Initialization
 * does not initialize the view model directly; it returns a CustomInitialization built from a
 * delegate that awaits the view model's initialization.
 */
using System;

using Velvivio.Model.View;
using Velvivio.Service.Messaging.Cache;
using Velvivio.ViewModel.TravelPackage;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvivio.View.TravelPackage
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TravelPackageListView : ContentPage, ITravelPackageListView
    {
        private readonly ITravelPackageListViewModel _travelPackageListViewModel;
        private readonly ICacheMessagingService _cacheMessagingService;

        /// <summary>
        /// Static key shared by all instances, used for both binding and unbinding the cache update
        /// callback.
        /// </summary>
        private static readonly object Subscriber = new object();

        #region Constructor

        public TravelPackageListView(ITravelPackageListViewModel travelPackageListViewModel, ICacheMessagingService cacheMessagingService)
        {
            InitializeComponent();

            _travelPackageListViewModel = travelPackageListViewModel;
            _cacheMessagingService = cacheMessagingService;

            BindingContext = _travelPackageListViewModel;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Both flags are captured by the lambda and reach the view model only when the delegate
        /// given to CreatePostInit runs.
        /// </summary>
        public CustomInitialization Initialization(bool isSelectMode, bool showCalculatedPackage)
        {
            return CustomInitialization.CreatePostInit(async () =>
            {
                await _travelPackageListViewModel.Initialize(isSelectMode, showCalculatedPackage);
            });
        }

        #endregion

        #region Lifecycle

        protected override void OnAppearing()
        {
            base.OnAppearing();

            Search.Focus();

            // Subscribed on appearing and removed on disappearing, so searches re-run on cache
            // updates only while this page is shown. Each re-run uses the existing Search text.
            _cacheMessagingService.BindUpdateCache(Subscriber, (sender) =>
            {
                _travelPackageListViewModel.ExecuteSearch(_travelPackageListViewModel.Search);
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
